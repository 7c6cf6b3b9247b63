/*
 * Builds the Entity Framework options for PssDbContext from a WorkerConfig. Configure asks both
 * factories for builders that match config.DbType. If either factory has none, it throws a
 * DataIntegrityException before anything is logged or assigned. Otherwise the connection string
 * builder gets the port, host, password, and the JDBC and ADO strings, and its sanitised output is
 * logged. Its full output and the password then go to the context options builder, and the result
 * is stored in DbContextOptions.
 */
using static Minotor.Boundary.Clients.Messages.AcceptMessage;
using Minotor.Boundary.Data.Repositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Database
{
    public class DatabaseConfigurator
    {
        private readonly DatabaseConnectionStringBuilderFactory _connectionStringBuilderFactory;
        private readonly PssDbContextOptionsBuilderFactory _dbContextOptionsBuilderFactory;
        private readonly ILogger<DatabaseConfigurator> _logger;
        
        public DatabaseConfigurator(
            DatabaseConnectionStringBuilderFactory connectionStringBuilderFactory,
            PssDbContextOptionsBuilderFactory dbContextOptionsBuilderFactory,
            ILogger<DatabaseConfigurator> logger) {
            _logger = logger;
            _connectionStringBuilderFactory = connectionStringBuilderFactory;
            _dbContextOptionsBuilderFactory = dbContextOptionsBuilderFactory;
        }

        /// <summary>
        /// Null until Configure runs to the end; a Configure call that throws leaves the previous
        /// value in place.
        /// </summary>
        public DbContextOptions<PssDbContext> DbContextOptions { get; private set; }

        public virtual void Configure(WorkerConfig config) {
            var connectionStringBuilder = _connectionStringBuilderFactory.Create(config.DbType);
            
            if (connectionStringBuilder == null) {
                throw new DataIntegrityException($"Unable to build connection string for database type: {config.DbType}");
            }
            
            var dbContextOptionsBuilder = _dbContextOptionsBuilderFactory.Create(config.DbType);
            
            if (dbContextOptionsBuilder == null) {
                throw new DataIntegrityException($"Unable to configure context for database type: {config.DbType}");
            }

            // A missing password, host, JDBC or ADO string becomes an empty string, so the
            // builders are never handed null; the same password goes to both builders.
            var dbPassword = config.DbPassword ?? string.Empty;

            // The port is applied only when DbPort parses (e.g. "5432"); otherwise the builder's
            // default stays, and an ADO or JDBC string brings its own.
            if (int.TryParse(config.DbPort, out var dbPort)) {
                connectionStringBuilder.UsePort(dbPort);
            }

            var connectionStringSanitised = connectionStringBuilder
                .UseHost(config.DbHost ?? string.Empty)
                .UsePassword(dbPassword)
                .UseJdbcConnectionString(config.JdbcConnectionString ?? string.Empty)
                .UseAdoConnectionString(config.AdoConnectionString ?? string.Empty)
                .BuildSanitised();
            
            _logger.LogInformation("Attempting to connect to database with connectionString: " + connectionStringSanitised);
            
            // The full string is built only after the sanitised form has been logged; it is passed
            // on to the options but is not written to the log here.
            var connectionString = connectionStringBuilder.Build();
            
            DbContextOptions = dbContextOptionsBuilder
                .UseConnectionString(connectionString)
                .UsePassword(dbPassword)
                .Build();
        }
    }
}
