using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace Minotor.Boundary.Data.Repositories;

/// <summary>
/// Options on SQL Server. The password is written into the connection string (raw SQL opens its
/// own connections from it), unless the string already carries one.
/// </summary>
public class PssSQLServerContextOptionsBuilder : IPssDbContextOptionsBuilder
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
        var connectionStringBuilder = new SqlConnectionStringBuilder(_connectionString);
        if (string.IsNullOrEmpty(connectionStringBuilder.Password) && !string.IsNullOrEmpty(_password))
        {
            connectionStringBuilder.Password = _password;
        }

        return new DbContextOptionsBuilder<PssDbContext>()
            .UseSqlServer(connectionStringBuilder.ConnectionString)
            .Options;
    }
}
