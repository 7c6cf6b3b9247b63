/*
 * SQL Server variant. The base parses the string with SqlConnectionStringBuilder, which
 * understands keywords such as Password, and the result is handed to UseSqlServer.
 */
using System.Data.Common;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace Minotor.Boundary.Data.Repositories;

/// <summary>
/// Options on SQL Server.
/// </summary>
public class PssSQLServerContextOptionsBuilder : PssDbContextOptionsBuilderBase
{
    protected override DbConnectionStringBuilder CreateConnectionStringBuilder(string connectionString) => new SqlConnectionStringBuilder(connectionString);

    protected override DbContextOptionsBuilder<PssDbContext> UseProvider(DbContextOptionsBuilder<PssDbContext> options, string connectionString) => options.UseSqlServer(connectionString);
}
