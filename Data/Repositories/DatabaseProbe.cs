/*
 * Checks whether the database can be reached, logging the attempt and any failure. It prefers the
 * relational creator's Exists check. If that service cannot be resolved, it falls back to the
 * context's basic CanConnect, whose exceptions are not caught here.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Data.Repositories;

public class DatabaseProbe : IDatabaseProbe
{
    private readonly DbContext _dbContext;
    private readonly ILogger<DatabaseProbe> _logger;

    public DatabaseProbe(DbContext dbContext, ILogger<DatabaseProbe> logger)
    {
        _dbContext = dbContext;
        _logger = logger;
    }

    public bool CanConnect()
    {
        _logger.LogInformation("Trying to connect to database...");
        IRelationalDatabaseCreator relationalDatabaseCreator;
        try
        {
            relationalDatabaseCreator = _dbContext.Database.GetService<IRelationalDatabaseCreator>();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to fetch relational database creator for detailed database connection check, falling back to base connection check");
            return _dbContext.Database.CanConnect();
        }

        try
        {
            // Exists reports whether the named database is there, not just the server. Any
            // exception is logged and reported as false.
            return relationalDatabaseCreator.Exists();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to connect to database");
            return false;
        }
    }
}
