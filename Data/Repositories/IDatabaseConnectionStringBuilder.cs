/*
 * Fluent builder for a database connection string: each Use call returns the builder for chaining.
 * Build gives the usable string, while BuildSanitised, in the SQL Server builder, omits the
 * password that Build would append.
 */
namespace Minotor.Boundary.Data.Repositories;

public interface IDatabaseConnectionStringBuilder
{
    IDatabaseConnectionStringBuilder UseHost(string value);
    IDatabaseConnectionStringBuilder UsePort(int value);
    IDatabaseConnectionStringBuilder UseDatabaseName(string value);
    IDatabaseConnectionStringBuilder UseUsername(string value);
    IDatabaseConnectionStringBuilder UsePassword(string value);
    IDatabaseConnectionStringBuilder UseAdoConnectionString(string value);
    IDatabaseConnectionStringBuilder UseJdbcConnectionString(string value);
    string Build();
    string BuildSanitised();
}
