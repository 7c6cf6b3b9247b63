/*
 * Turns host, port, database, user and password settings, or a whole ADO.NET string, or a JDBC
 * URL, into an ADO.NET connection string. The Use* setters store values in shared protected fields
 * and return the same instance, so calls can be chained before Build or BuildSanitised. Subclasses
 * pick a source and call the two shared helpers: BuildByAdoConnectionString reworks a supplied
 * ADO.NET string, and HandlePart converts one JDBC query part through the dialect's
 * ConvertJdbcKeyToAdoNet. Sanitised mode leaves the password out so the result can be logged.
 */
using System;
using System.Text;

namespace Minotor.Boundary.Data.Repositories;

public abstract class DatabaseConnectionStringBuilderBase : IDatabaseConnectionStringBuilder
{
    protected string Host = "localhost";
    /// <summary>
    /// Stays 0 here; the PostgreSQL subclass constructor sets its own default.
    /// </summary>
    protected int Port;
    protected string DatabaseName = "pss";
    protected string Username = "pss";

    protected string AdoConnectionString;
    protected string Password;
    protected string JdbcConnectionString;

    public abstract string Build();
    public abstract string BuildSanitised();

    public IDatabaseConnectionStringBuilder UseHost(string value)
    {
        Host = value;
        return this;
    }

    public IDatabaseConnectionStringBuilder UsePort(int value)
    {
        Port = value;
        return this;
    }

    public IDatabaseConnectionStringBuilder UseDatabaseName(string value)
    {
        DatabaseName = value;
        return this;
    }

    public IDatabaseConnectionStringBuilder UseUsername(string value)
    {
        Username = value;
        return this;
    }

    public IDatabaseConnectionStringBuilder UsePassword(string value)
    {
        Password = value;
        return this;
    }

    public IDatabaseConnectionStringBuilder UseAdoConnectionString(string value)
    {
        AdoConnectionString = value;
        return this;
    }

    public IDatabaseConnectionStringBuilder UseJdbcConnectionString(string value)
    {
        JdbcConnectionString = value;
        return this;
    }

    /// <summary>
    /// Precondition: AdoConnectionString is not null, since Split is called on it directly; the
    /// PostgreSQL builder calls this only after a non-blank check.
    /// </summary>
    protected string BuildByAdoConnectionString(bool sanitised)
    {
        StringBuilder connectionStringBuilder = new();

        foreach (string keyValuePart in AdoConnectionString.Split(";"))
        {
            if (string.IsNullOrWhiteSpace(keyValuePart))
            {
                continue;
            }

            // The key is the text before the first "=", trimmed, so " Pwd = x" gives "Pwd".
            string key = keyValuePart.Trim().Split("=")[0].Trim();
            if (string.Equals(key, "password", StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(key, "pwd", StringComparison.InvariantCultureIgnoreCase))
            {
                // In unsanitised mode a password already in the string wins: the original string
                // comes back as is, and the Password field is never appended.
                if (!sanitised)
                {
                    return AdoConnectionString;
                }
                continue;
            }

            // Parts are kept untrimmed, and each gains a trailing ";". For example, sanitising
            // "Host=h;Pwd=x;" gives "Host=h;".
            connectionStringBuilder.Append($"{keyValuePart};");
        }

        // Reached only when the string held no password. The Password field is appended to the
        // original string, not the rebuilt one. For example, "Host=h" with Password "p" gives
        // "Host=h;Password=p;".
        if (!string.IsNullOrEmpty(Password) && !sanitised)
        {
            if (AdoConnectionString.EndsWith(";"))
            {
                return AdoConnectionString + "Password=" + Password + ";";
            }

            return AdoConnectionString + ";Password=" + Password + ";";
        }

        // Sanitised output, or unsanitised output with no password anywhere; blank parts have been
        // dropped.
        return connectionStringBuilder.ToString();
    }

    /// <summary>
    /// Returns true if a password was found as part of the key value assignment
    /// </summary>
    /// <exception cref="ApplicationException"></exception>
    protected bool HandlePart(string keyValuePart, bool sanitised, StringBuilder connectionStringBuilder)
    {
        // Split at the first "=" only, so a value may itself contain "=".
        string[] pair = keyValuePart.Split("=", 2);
        // A part with no "=" splits into one piece and is rejected.
        if (pair.Length != 2)
        {
            throw new ApplicationException($"Invalid connection string part: {keyValuePart}");
        }

        // Only "password" is matched here, not "pwd". In sanitised mode the pair is dropped and
        // false is returned, so callers never add a password later.
        if (string.Equals(pair[0].Trim(), "password", StringComparison.InvariantCultureIgnoreCase))
        {
            if (sanitised)
            {
                return false;
            }

            connectionStringBuilder.Append($"Password={pair[1]};");
            return true;
        }

        // Keys with no ADO.NET counterpart convert to null and are dropped.
        string key = ConvertJdbcKeyToAdoNet(pair[0].Trim());
        if (key != null)
        {
            connectionStringBuilder.Append($"{key}={pair[1]};");
        }
        return false;
    }

    /// <summary>
    /// Dialect-specific conversions from JDBC keys to ADO.NET keys, called as part of HandlePart;
    /// null drops the key
    /// </summary>
    protected abstract string ConvertJdbcKeyToAdoNet(string key);
}
