using System;
using System.Text;
using Npgsql;

namespace Minotor.Boundary.Data.Repositories;

public class PostgreSQLConnectionStringBuilder : DatabaseConnectionStringBuilderBase
{
    public PostgreSQLConnectionStringBuilder()
    {
        // Used only by the fallback form; the JDBC path takes the port from the URL, or 5432 if
        // the URL has none.
        Port = 9432;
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
            // Default example: "Host=localhost:9432;Database=pss;Username=pss". The port is joined
            // to the host, and this form carries no password.
            return $"Host={Host}:{Port};Database={DatabaseName};Username={Username}";
        }

        // A string shorter than 5 characters makes the range throw before this check.
        if (JdbcConnectionString[..5] != "jdbc:")
        {
            throw new DataIntegrityException("Expected JDBC connection string to begin jdbc:");
        }
        Uri uri = new( JdbcConnectionString[5..]);
        StringBuilder connectionStringBuilder = new();
        // Uri.Port is -1 when the URL gives no port and the scheme has no known default.
        int port = uri.Port < 0 ? 5432 : uri.Port;
        string path = uri.AbsolutePath;
        // "/app" gives "app".
        string database = path.StartsWith("/") ? path[1..] : path;

        connectionStringBuilder.Append($"Host={uri.Host};");
        connectionStringBuilder.Append($"Port={port};");
        connectionStringBuilder.Append($"Database={database};");

        string query = uri.Query.StartsWith("?") ? uri.Query[1..] : uri.Query;
        string[] queryParameters = query.Split('&');
        bool passwordHandled = false;
        foreach (string keyValueParameter in queryParameters)
        {
            if (string.IsNullOrWhiteSpace(keyValueParameter))
            {
                continue;
            }

            // Query values are URL-encoded, e.g. "password=p%26ss" gives "p&ss".
            string keyValuePart = Uri.UnescapeDataString(keyValueParameter.Trim());

            // The |= keeps passwordHandled true once any part has supplied a password, so the
            // Password field is not added twice.
            passwordHandled |= HandlePart(keyValuePart, sanitised, connectionStringBuilder);
        }

        if (!passwordHandled && !string.IsNullOrEmpty(Password) && !sanitised)
        {
            connectionStringBuilder.Append($"Password={Password};");
        }

        return connectionStringBuilder.ToString();
    }

    protected override string ConvertJdbcKeyToAdoNet(string key)
    {
        // Postgres stays the same, except "user" -> "Username" and "currentSchema" -> "Search Path";
        // JDBC-only keys that Npgsql does not know (e.g. "ssl") are dropped
        switch (key.ToLower())
        {
            case "user":
                return "Username";
            case "currentschema":
                return "Search Path";
        }

        // Other keys keep their original casing, and a fresh Npgsql builder decides whether the
        // key is known.
        return new NpgsqlConnectionStringBuilder().ContainsKey(key) ? key : null;
    }
}
