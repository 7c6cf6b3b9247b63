using Minotor.Boundary.Services;
using Minotor.Boundary.WebAPI.Models.EMAPI.Device;
using Minotor.Boundary.WebAPI.Mutators;
using Minotor.Boundary.WebAPI.Services;
using Minotor.Boundary.WebAPI.Validators.EMAPI;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.HttpOverrides;

namespace Minotor.Boundary.WebAPI.Binders
{
    /// <summary>
    /// Registers the device HTTP API: certificate authentication and forwarding, the authorization
    /// default, the request validators, and the providers and mutators behind the EMAPI controllers.
    /// </summary>
    public static class ApiServiceCollectionExtensions
    {
        public static IServiceCollection AddApiServices(this IServiceCollection services, IConfiguration configuration)
        {
            // The one scheme also answers the WG filters' ForbidResult (403).
            services.AddAuthentication(DeviceCertificateAuthenticationHandler.SchemeName)
                .AddScheme<AuthenticationSchemeOptions, DeviceCertificateAuthenticationHandler>(
                    DeviceCertificateAuthenticationHandler.SchemeName, null);

            // Used only when CertificateForwarding:CertificateForwardingEnabled is on (ConfigureAuth).
            services.AddCertificateForwarding(_ => { });
            services.AddOptions<CertificateForwardingOptions>()
                .Configure<Configuration.Configuration>((options, boundaryConfiguration) =>
                {
                    options.CertificateHeader = boundaryConfiguration.CertificateForwarding.CertificateHeader;
                    options.HeaderConverter = CertificateHeaderParser.Parse;
                });

            // With device certificate validation off, EMAPI listens without client certificates; the
            // [Authorize] of the EMAPI base must then let anonymous callers reach the WG filters,
            // which pass every request in that mode.
            services.AddAuthorization();
            services.AddOptions<AuthorizationOptions>()
                .Configure<ICertificateValidator>((options, certificateValidator) =>
                {
                    if (certificateValidator.ValidationDisabled)
                    {
                        options.DefaultPolicy = new AuthorizationPolicyBuilder()
                            .RequireAssertion(_ => true)
                            .Build();
                    }
                });

            services.AddSingleton<FluentValidation.IValidator<RegisterDeviceRequestModel>, RegisterDeviceRequestModelValidator>();
            services.AddSingleton<FluentValidation.IValidator<CreateGeoLocationRequestModel>, CreateGeoLocationRequestModelValidator>();

            services.AddScoped<IDeviceConfigurationProvider, DeviceConfigurationProvider>();
            services.AddScoped<IOfficerConfigurationProvider, OfficerConfigurationProvider>();
            services.AddSingleton<IHttpRequestParser, HttpRequestParser>();

            services.AddSingleton<IConfigurationMessageMutator, ConfigurationMessageMutator>();
            services.AddSingleton<IFirmwareMessageMutator, FirmwareMessageMutator>();
            services.AddSingleton<IRecordingEventMessageMutator, RecordingEventMessageMutator>();
            // Their profiles (Configuration-, Firmware-, RecordingEventMessageMappingProfile) join the
            // one AutoMapper configuration with every other profile (AddConfigServices).

            return services;
        }
    }
}
