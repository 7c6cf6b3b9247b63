/*
 * Database engine named in the accept configuration: PostgreSQL or SQL Server.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public enum DatabaseType
    {
        PostgreSql,
        SqlServer
    }
}
