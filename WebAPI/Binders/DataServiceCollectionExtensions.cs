/*
 * Registers serialization, validation, device logging, the database configuration chain, the EF
 * Core context with its repositories, and the general settings holders. The context is built per
 * scope from DatabaseConfigurator.DbContextOptions, which ServiceBinder fills on the grid ACCEPT.
 * Resolving PssDbContext, DbContext or a repository before then throws DataIntegrityException.
 */
using Microsoft.EntityFrameworkCore;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Services;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Validation;
using Minotor.Boundary.WebAPI.Auth;
using Minotor.Boundary.WebAPI.Database;
using Minotor.Boundary.WebAPI.DeviceOperations;
using Minotor.Boundary.WebAPI.Logging;

namespace Minotor.Boundary.WebAPI.Binders
{
    /// <summary>
    /// Registers the shared services and the data layer: serializers, validation, device logging,
    /// the database configuration chain, the context and the repositories.
    /// </summary>
    public static class DataServiceCollectionExtensions
    {
        public static IServiceCollection AddDataServices(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<IXmlSerializer, Utf8XmlSerializer>();
            services.AddTransient(typeof(IValidator<>), typeof(FluentValidatorAdapter<>));

            services.AddSingleton<IClientCertificateAccessor, HttpContextClientCertificateAccessor>();
            // The transient DeviceLogger<> serves both IDeviceLogger<> and IExceptionLogger<>, so
            // each resolution gets a separate instance.
            services.AddTransient(typeof(IDeviceLogger<>), typeof(DeviceLogger<>));
            services.AddTransient(typeof(IExceptionLogger<>), typeof(DeviceLogger<>));

            services.AddSingleton<DatabaseConnectionStringBuilderFactory>();
            services.AddSingleton<PssDbContextOptionsBuilderFactory>();
            services.AddSingleton<DatabaseConfigurator>();

            // The options exist only once the grid accept has configured the database.
            services.AddScoped(sp => new PssDbContext(
                sp.GetRequiredService<DatabaseConfigurator>().DbContextOptions
                ?? throw new DataIntegrityException("Database not configured yet")));
            // DbContext resolves to the same scoped PssDbContext, so code asking for either type
            // shares one instance per scope.
            services.AddScoped<DbContext>(sp => sp.GetRequiredService<PssDbContext>());
            services.AddScoped<EntityRepositoryFactory>();
            services.AddScoped(sp => sp.GetRequiredService<EntityRepositoryFactory>().CreateDeviceRepository());
            services.AddScoped(sp => sp.GetRequiredService<EntityRepositoryFactory>().CreateUserRepository());
            services.AddScoped(sp => sp.GetRequiredService<EntityRepositoryFactory>().CreateSettingsRepository());
            services.AddScoped<IDatabaseProbe, DatabaseProbe>();

            // ServiceBinder writes the password hash, PAR group key and RFID config into this
            // singleton when the grid accepts.
            services.AddSingleton<GeneralSettings>();
            services.AddSingleton<EnabledDeviceOperationsBuilder>();
            // Transient, so each resolution calls Build again. A resolution after ServiceBinder's
            // Use call therefore reflects the operations the ACCEPT enabled.
            services.AddTransient(sp => sp.GetRequiredService<EnabledDeviceOperationsBuilder>().Build());

            // In test mode AddSessionServices adds a second provider. AddBoundaryServices gathers
            // every registered provider into one list.
            services.AddSingleton<ITrustedCertificatesProvider, VMARootCertificatesProvider>();

            return services;
        }
    }
}
