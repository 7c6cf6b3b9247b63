/*
 * Npgsql variant of the options base. Connection strings are parsed with
 * NpgsqlConnectionStringBuilder, so its key names and parsing rules apply, and the final string
 * goes to UseNpgsql.
 */
using System.Data.Common;
using Microsoft.EntityFrameworkCore;
using Npgsql;

namespace Minotor.Boundary.Data.Repositories;

/// <summary>
/// Options on Npgsql.
/// </summary>
public class PssPostgreSQLContextOptionsBuilder : PssDbContextOptionsBuilderBase
{
    protected override DbConnectionStringBuilder CreateConnectionStringBuilder(string connectionString) => new NpgsqlConnectionStringBuilder(connectionString);

    protected override DbContextOptionsBuilder<PssDbContext> UseProvider(DbContextOptionsBuilder<PssDbContext> options, string connectionString) => options.UseNpgsql(connectionString);
}
