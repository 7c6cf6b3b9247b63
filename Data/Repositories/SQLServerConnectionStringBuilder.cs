/*
 * Turns whichever source is set into a SQL Server ADO.NET connection string, in either a full form
 * or a sanitised form that leaves out the password it would add. A JDBC string is rewritten piece
 * by piece: its server part becomes Server=host,port, and each later key=value pair is handed to
 * HandlePart.
 */
using System;
using System.Text;

namespace Minotor.Boundary.Data.Repositories;

/// <summary>
/// SQL Server builder; the order of precedence is ADO.NET string, then JDBC string, then the
/// separate settings.
/// </summary>
public class SQLServerConnectionStringBuilder : DatabaseConnectionStringBuilderBase
{
    private const string JdbcPrefix = "jdbc:sqlserver://";

    public SQLServerConnectionStringBuilder()
    {
        // SQL Server's standard port, used by the separate-settings form unless UsePort changes
        // it.
        Port = 1433;
    }

    public override string Build()
    {
        return DoBuild(false);
    }

    public override string BuildSanitised()
    {
        return DoBuild(true);
    }

    private string DoBuild(bool sanitised)
    {
        if (!string.IsNullOrWhiteSpace(AdoConnectionString))
        {
            return BuildByAdoConnectionString(sanitised);
        }

        if (string.IsNullOrWhiteSpace(JdbcConnectionString))
        {
            // Like the PostgreSQL form, this never includes the password.
            return $"Server={Host},{Port};Database={DatabaseName};User Id={Username}";
        }

        // jdbc:sqlserver://host[:port][;key=value]*
        if (!JdbcConnectionString.StartsWith(JdbcPrefix, StringComparison.OrdinalIgnoreCase))
        {
            throw new DataIntegrityException($"Expected JDBC connection string to begin {JdbcPrefix}");
        }

        string[] parts = JdbcConnectionString[JdbcPrefix.Length..].Split(';');
        StringBuilder connectionStringBuilder = new();

        string server = parts[0].Trim();
        if (!string.IsNullOrEmpty(server))
        {
            // Splits at the final colon: db1:1500 gives Server=db1,1500, while a bare db1 gets
            // 1433 rather than the Port setting.
            int colon = server.LastIndexOf(':');
            string host = colon < 0 ? server : server[..colon];
            string port = colon < 0 ? "1433" : server[(colon + 1)..];
            connectionStringBuilder.Append($"Server={host},{port};");
        }

        bool passwordHandled = false;
        for (int i = 1; i < parts.Length; i++)
        {
            if (string.IsNullOrWhiteSpace(parts[i]))
            {
                continue;
            }

            // Accumulates with |=, so once any segment reports true, the separate Password below
            // is not appended.
            passwordHandled |= HandlePart(parts[i].Trim(), sanitised, connectionStringBuilder);
        }

        // The separate Password is added only in a full build, so BuildSanitised never shows it
        // through this path.
        if (!passwordHandled && !string.IsNullOrEmpty(Password) && !sanitised)
        {
            connectionStringBuilder.Append($"Password={Password};");
        }

        return connectionStringBuilder.ToString();
    }

    /// <summary>
    /// Returns null for unmatched keys; matching ignores case, so databaseName and DATABASENAME
    /// both give Database.
    /// </summary>
    protected override string ConvertJdbcKeyToAdoNet(string key)
    {
        // Keys without an ADO.NET counterpart are dropped
        return key.ToLower() switch
        {
            "databasename" or "database" => "Database",
            "user" => "User Id",
            "integratedsecurity" => "Integrated Security",
            "encrypt" => "Encrypt",
            "trustservercertificate" => "TrustServerCertificate",
            "logintimeout" => "Connect Timeout",
            "applicationname" => "Application Name",
            _ => null
        };
    }
}
