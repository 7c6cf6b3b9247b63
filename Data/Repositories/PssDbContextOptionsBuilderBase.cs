using System.Data.Common;
using Microsoft.EntityFrameworkCore;

namespace Minotor.Boundary.Data.Repositories;

/// <summary>
/// Options on one database provider. The password is written into the connection string (raw SQL
/// opens its own connections from it), unless the string already carries one.
/// </summary>
public abstract class PssDbContextOptionsBuilderBase : IPssDbContextOptionsBuilder
{
    private string _connectionString;
    private string _password;

    public IPssDbContextOptionsBuilder UseConnectionString(string value)
    {
        _connectionString = value;
        return this;
    }

    public IPssDbContextOptionsBuilder UsePassword(string value)
    {
        _password = value;
        return this;
    }

    public DbContextOptions<PssDbContext> Build()
    {
        var connectionStringBuilder = CreateConnectionStringBuilder(_connectionString);
        if (string.IsNullOrEmpty(connectionStringBuilder.TryGetValue("Password", out var password) ? password as string : null) && !string.IsNullOrEmpty(_password))
        {
            connectionStringBuilder["Password"] = _password;
        }

        return UseProvider(new DbContextOptionsBuilder<PssDbContext>(), connectionStringBuilder.ConnectionString).Options;
    }

    protected abstract DbConnectionStringBuilder CreateConnectionStringBuilder(string connectionString);

    protected abstract DbContextOptionsBuilder<PssDbContext> UseProvider(DbContextOptionsBuilder<PssDbContext> options, string connectionString);
}
