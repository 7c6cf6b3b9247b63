/*
 * Takes the next value from a named database sequence over a new connection opened from the
 * context's connection string. It uses SQL Server syntax when the provider name contains
 * "SqlServer" and PostgreSQL syntax otherwise. Identity tokens come from one sequence as int, ids
 * from another as long.
 */
using System;
using Minotor.Boundary.Data.Repositories;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Npgsql;

namespace Minotor.Boundary.Services;

public class IdentityTokenGenerator : IIdentityTokenGenerator
{
    private readonly PssDbContext _context;

    public IdentityTokenGenerator(PssDbContext context)
    {
        _context = context;
    }

    public int GenerateNextIdentityToken()
    {
        // Convert.ToInt32 throws OverflowException once the sequence passes the int range.
        return Convert.ToInt32(GetNextSequenceValue("identity_token_sequence"));
    }

    public long GenerateNextId()
    {
        return Convert.ToInt64(GetNextSequenceValue("hibernate_sequence2"));
    }

    private object GetNextSequenceValue(string sequenceName)
    {
        var providerName = _context.Database.ProviderName;
        // A null provider name takes the PostgreSQL branch.
        if (providerName != null && providerName.Contains("SqlServer"))
        {
            // A separate connection is opened and disposed per call instead of using the context's
            // own connection.
            using var connection = new SqlConnection(_context.Database.GetConnectionString());
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = $"SELECT NEXT VALUE FOR {sequenceName}";
            return command.ExecuteScalar();
        }
        else
        {
            using var connection = new NpgsqlConnection(_context.Database.GetConnectionString());
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = $"SELECT nextval('{sequenceName}')";
            return command.ExecuteScalar();
        }
    }
}
