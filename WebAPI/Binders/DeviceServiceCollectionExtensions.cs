using Minotor.Boundary.Services.WG;
using Minotor.Boundary.Services.WG.Mutators;
using Minotor.Boundary.WG;

namespace Minotor.Boundary.WebAPI.Binders
{
    /// <summary>
    /// Registers the WG services behind the EMAPI controllers: devices, configurations (officers),
    /// firmware, officers, file uploads, agency certificates and recording events.
    /// </summary>
    public static class DeviceServiceCollectionExtensions
    {
        public static IServiceCollection AddDeviceServices(this IServiceCollection services, IConfiguration configuration)
        {
            // Scoped: they reach the database, or log for the calling device.
            services.AddScoped<IDeviceService, DeviceService>();
            services.AddScoped<IConfigurationService, ConfigurationService>();
            services.AddScoped<IAgencyCertificatesService, AgencyCertificatesService>();
            services.AddScoped<IRecordingEventService, RecordingEventService>();
            services.AddScoped<IFirmwareService, FirmwareService>();
            services.AddScoped<IFirmwareProvider, FirmwareProvider>();
            services.AddScoped<IOfficerService, OfficerService>();
            // Pending uploads live in the shared memory cache, so the scope does not lose them.
            services.AddScoped<IFileUploader, FileUploader>();

            services.AddSingleton<IDeviceProvider, DeviceProvider>();
            services.AddSingleton<IOfficerDetailsCache, OfficerDetailsCache>();
            services.AddSingleton<IFirmwareMutator, FirmwareMutator>();
            services.AddSingleton<IDeviceSessionPolicyBuilder, DeviceSessionPolicyBuilder>();

            return services;
        }
    }
}
