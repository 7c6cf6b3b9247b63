/*
 * Root registration: adds framework services, the built Configuration, ServiceBinder, certificate
 * handling and JSON serialization, then calls each area's extension method in turn.
 */
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Services;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.WebAPI.HealthChecks;

namespace Minotor.Boundary.WebAPI.Binders
{
    /// <summary>
    /// Registers the services the application is made of.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddBoundaryServices(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<Configuration.ConfigurationBuilder>();
            // The Configuration is built once by ConfigurationBuilder, when it is first resolved.
            services.AddSingleton(sp => sp.GetRequiredService<Configuration.ConfigurationBuilder>().Build());
            services.AddSingleton<ServiceBinder>();
            services.AddHealthChecks().AddCheck<BasicHealthCheck>(BasicHealthCheck.Name);
            services.AddSwaggerGen();
            services.AddProblemDetails();
            services.AddHttpContextAccessor();
            services.AddMemoryCache();

            services.AddSingleton<IJsonSerializer, NewtonsoftJsonSerializer>();

            services.AddSingleton<ServerCertificateProviderFactory>();
            services.AddTransient<EnvironmentServerCertificateProvider>();
            services.AddTransient<DefaultServerCertificateProvider>();
            services.AddSingleton<ICertificateValidator, DeviceCertificateValidator>();
            // Collects every registered ITrustedCertificatesProvider into one list, including the
            // test provider in test mode. GetServices resolves them when the list is first
            // requested.
            services.AddSingleton<IList<ITrustedCertificatesProvider>>(sp => sp.GetServices<ITrustedCertificatesProvider>().ToList());

            // Order matters where two areas register the same service type, because the later
            // registration wins single resolution. AddGridServices' DefaultDeviceIdProvider must
            // come before AddSessionServices' test-mode replacement.
            services.AddDataServices(configuration);
            services.AddGridServices(configuration);
            services.AddConfigServices(configuration);
            services.AddSessionServices(configuration);
            services.AddAgentServices(configuration);
            services.AddDeviceServices(configuration);
            services.AddApiServices(configuration);

            return services;
        }
    }
}
