/*
 * Maps a DatabaseType to a new context options builder for PssDbContext, for PostgreSql or
 * SqlServer; any other type yields null, which DatabaseConfigurator rejects with a
 * DataIntegrityException.
 */
using Minotor.Boundary.Clients.Messages;
using Minotor.Boundary.Data.Repositories;

namespace Minotor.Boundary.WebAPI.Database
{
    public class PssDbContextOptionsBuilderFactory {
        public virtual IPssDbContextOptionsBuilder Create(DatabaseType databaseType) {
            return databaseType switch {
                DatabaseType.PostgreSql => new PssPostgreSQLContextOptionsBuilder(),
                DatabaseType.SqlServer => new PssSQLServerContextOptionsBuilder(),
                _ => null
            };
        }
    }
}
