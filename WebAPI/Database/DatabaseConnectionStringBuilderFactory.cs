/*
 * Maps a DatabaseType to a new connection string builder: PostgreSql and SqlServer each get their
 * own, and any other value yields null, which DatabaseConfigurator turns into a
 * DataIntegrityException.
 */
using Minotor.Boundary.Clients.Messages;
using Minotor.Boundary.Data.Repositories;

namespace Minotor.Boundary.WebAPI.Database
{
    public class DatabaseConnectionStringBuilderFactory {
        public virtual IDatabaseConnectionStringBuilder Create(DatabaseType databaseType) {
            return databaseType switch {
                DatabaseType.PostgreSql => new PostgreSQLConnectionStringBuilder(),
                DatabaseType.SqlServer => new SQLServerConnectionStringBuilder(),
                _ => null
            };
        }
    }
}
