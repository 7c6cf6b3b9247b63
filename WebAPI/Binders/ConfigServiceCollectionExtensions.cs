/*
 * Registers the device configuration services and builds the program's single AutoMapper
 * configuration. Providers, network builders and identity token services are scoped, while
 * factories, mutators and the XML override processors are singletons. Profile types are found by
 * reflection over this assembly. Each profile is then constructed through the container inside the
 * AutoMapper callback, so profile constructors can take any registered service.
 */
using System.Reflection;
using AutoMapper;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.DeviceConfig.Bodyworn;
using Minotor.Boundary.DeviceConfig.Bodyworn.SVX;
using Minotor.Boundary.DeviceConfig.Mutators;
using Minotor.Boundary.DeviceConfig.Vehicles;
using Minotor.Boundary.DeviceConfig.Vehicles.M500E;
using Minotor.Boundary.Services;
using Minotor.Boundary.Services.Mutators;
using Minotor.Boundary.Services.WG.Mutators;
using Minotor.Boundary.Services.Xml;
using Minotor.Boundary.WebAPI.Mutators;

namespace Minotor.Boundary.WebAPI.Binders
{
    /// <summary>
    /// Registers device configuration generation (providers, network builders, mutators, the XML
    /// override service, PAR identity tokens) and the one AutoMapper configuration of the program.
    /// </summary>
    public static class ConfigServiceCollectionExtensions
    {
        public static IServiceCollection AddConfigServices(this IServiceCollection services, IConfiguration configuration)
        {
            // Scoped: they reach the database.
            services.AddScoped<IDeviceConfigProvider, DeviceConfigProvider>();
            services.AddScoped<ISettingsProvider, SettingsProvider>();
            services.AddScoped<IPublicUriBuilder, PublicUriBuilder>();
            services.AddScoped<VehicleNetworkSettingsBuilder>();
            services.AddScoped<M500ENetworkSettingsBuilder>();
            services.AddScoped<BwcCommonNetworkSettingsBuilder>();
            services.AddScoped<SvxNetworkSettingsBuilder>();
            services.AddScoped<IIdentityTokenService, IdentityTokenService>();
            services.AddScoped<IDeviceParIdentityFactory, DeviceParIdentityFactory>();
            services.AddScoped<IIdentityTokenGenerator, IdentityTokenGenerator>();

            // Singletons from here on must not take the scoped services above in their
            // constructors. Otherwise the container would hold one scoped instance for the whole
            // process, or refuse to build it when scope validation is on.
            services.AddSingleton<NetworkSettingsBuilderFactory>();
            services.AddSingleton<IDeviceConfigRevisionGenerator, DeviceConfigRevisionGenerator>();
            services.AddSingleton<IStoredCertificateConverter, StoredCertificateConverter>();
            services.AddSingleton<IAssignmentInfoBuilder, AssignmentInfoBuilder>();
            services.AddSingleton<IDeviceRecordMutator, DeviceRecordMutator>();
            services.AddSingleton<ICustomFieldRecordMutator, CustomFieldRecordMutator>();
            services.AddSingleton<ISettingsRecordMutator, SettingsRecordMutator>();
            services.AddSingleton<IWifiProfileNetworkRecordMutator, WifiProfileNetworkRecordMutator>();
            services.AddSingleton<IOfficerDetailsMutator, OfficerDetailsMutator>();
            services.AddSingleton<IDeviceConfigMutator, DeviceConfigMutator>();
            // This name resolves through this file's usings, not to
            // WG.Mutators.IDeviceMessageMutator, which AddSessionServices registers under its
            // qualified name. Keep the two apart when moving registrations.
            services.AddSingleton<IDeviceMessageMutator, DeviceMessageMutator>();

            services.AddSingleton<IXmlConfigOverrideService, XmlConfigOverrideService>();
            services.AddSingleton<XmlOverriderFactory>();
            services.AddSingleton<IXmlOverrideActionMutator, XmlOverrideActionMutator>();
            services.AddSingleton<XmlAddAttributesProcessor>();
            services.AddSingleton<XmlAppendNodeProcessor>();
            services.AddSingleton<ITemporaryStreamProvider, MemoryStreamProvider>();

            // Every profile of the program, built from the container: several take services in
            // their constructors, which assembly scanning cannot supply.
            var profileTypes = typeof(ConfigServiceCollectionExtensions).Assembly.GetTypes()
                .Where(type => typeof(Profile).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
                .ToList();
            // Passing an empty assembly list turns off AutoMapper's own scanning, so the callback
            // is the only source of profiles. Abstract and open generic profile types were
            // filtered out above because they cannot be instantiated.
            services.AddAutoMapper((sp, cfg) =>
            {
                foreach (var profileType in profileTypes)
                {
                    // ActivatorUtilities fills each constructor parameter from the provider. A
                    // profile that needs an unregistered service throws here, when the mapper
                    // configuration is first resolved, not at startup.
                    cfg.AddProfile((Profile)ActivatorUtilities.CreateInstance(sp, profileType));
                }
            }, Array.Empty<Assembly>());

            return services;
        }
    }
}
