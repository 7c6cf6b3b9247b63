/*
 * Picks the network settings builder for a device profile configuration by checking which
 * configuration section is set, resolving the builder from a fresh service scope.
 */
using Minotor.Boundary.DeviceConfig.Bodyworn;
using Minotor.Boundary.DeviceConfig.Bodyworn.SVX;
using Minotor.Boundary.DeviceConfig.Vehicles;
using Minotor.Boundary.DeviceConfig.Vehicles.M500E;
using Microsoft.Extensions.DependencyInjection;

namespace Minotor.Boundary.DeviceConfig;

public class NetworkSettingsBuilderFactory(IServiceScopeFactory serviceScopeFactory)
{
    public virtual INetworkSettingsBuilder Create(DeviceProfileConfiguration configuration)
    {
        // A new scope is created on every call, so scoped dependencies of the builders are not
        // shared between calls.
        var scope = serviceScopeFactory.CreateScope();

        // Order decides ties: the first non-null section wins, so a configuration with both M500E
        // and SVX set gets the M500E builder.
        if (configuration.M500 != null)
        {
            return scope.ServiceProvider.GetRequiredService<VehicleNetworkSettingsBuilder>();
        }

        if (configuration.M500E != null)
        {
            return scope.ServiceProvider.GetRequiredService<M500ENetworkSettingsBuilder>();
        }

        if (configuration.V700 != null)
        {
            return scope.ServiceProvider.GetRequiredService<BwcCommonNetworkSettingsBuilder>();
        }

        if (configuration.SVX != null)
        {
            return scope.ServiceProvider.GetRequiredService<SvxNetworkSettingsBuilder>();
        }

        // Reached only when all four sections are null.
        throw new DataIntegrityException(
            "At least one configuration type must be defined: M500, V700, SVX or M500E");
    }
}
