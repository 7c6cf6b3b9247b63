/*
 * Builds network settings for vehicle profiles: resolves the public upload URI, the DNS pair and
 * the device's vehicle network profile, then combines them with the profile's location, streaming
 * and secondary server fields. Converting the stored network profile record is delegated to
 * IDeviceRecordMutator.
 */
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.DeviceConfig.Mutators;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.DeviceConfig.Vehicles;

public class VehicleNetworkSettingsBuilder(
    IPublicUriBuilder publicUriBuilder,
    IDeviceRecordMutator deviceRecordMutator,
    ILogger<VehicleNetworkSettingsBuilder> logger
)
    : NetworkSettingsBuilderBase<VehicleDeviceProfileBase>(publicUriBuilder),
        INetworkSettingsBuilder<VehicleDeviceProfileBase>
{
    public override async Task<NetworkSettings> BuildAsync(DeviceRecord deviceRecord,
        VehicleDeviceProfileBase deviceProfileConfig)
    {
        // Runs before the profile record check, so a missing public address fails first, with its
        // own error key.
        var publicUri = await BuildPublicUriAsync(deviceProfileConfig);
        var dnsSettings = BuildDnsSettings(deviceProfileConfig);
        var vehicleNetworkProfileRecord = deviceRecord.VehicleNetworkProfile;
        if (vehicleNetworkProfileRecord == null)
        {
            var errorMessage = $"No vehicle network profile exists for device did '{deviceRecord.LongId}'";
            logger.LogError(errorMessage);
            throw new DataIntegrityException(errorMessage);
        }

        var networkProfile = CreateVehicleNetworkProfile(vehicleNetworkProfileRecord);
        // Primary host and port come from the resolved URI, so the stored fallback supplies them
        // when UploadServer is blank; a URI without an explicit port reports its scheme's default,
        // for example 443 for https.
        return new VehicleNetworkSettings(publicUri.Host, publicUri.Port, dnsSettings,
            networkProfile, deviceProfileConfig.LocationEnabled, deviceProfileConfig.StreamingEnabled,
            deviceProfileConfig.SecondaryUploadServer, deviceProfileConfig.SecondaryUploadServerPort,
            deviceProfileConfig.SecondaryUploadServerLte);
    }

    /// <summary>
    /// Overrides only the secondary DNS: a set SecondaryDnsServer wins, otherwise the base's fixed
    /// default is used; the primary DNS rule is unchanged.
    /// </summary>
    protected override string GetSecondaryDnsServer(VehicleDeviceProfileBase deviceProfileConfig)
    {
        return string.IsNullOrEmpty(deviceProfileConfig.SecondaryDnsServer)
            ? base.GetSecondaryDnsServer(deviceProfileConfig)
            : deviceProfileConfig.SecondaryDnsServer;
    }

    private VehicleNetworkProfile CreateVehicleNetworkProfile(VehicleNetworkProfileRecord record) =>
        deviceRecordMutator.Convert(record);
}
