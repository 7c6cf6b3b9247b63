/*
 * Builds M500E network settings. It reuses the base builder's vehicle settings and adds the Wi-Fi
 * hotspots from the device record's vehicle network profile.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.DeviceConfig.Mutators;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Minotor.Boundary.DeviceConfig.Vehicles.M500E
{
    public class M500ENetworkSettingsBuilder : VehicleNetworkSettingsBuilder
    {
        public M500ENetworkSettingsBuilder(
            IPublicUriBuilder publicUriBuilder,
            IDeviceRecordMutator deviceRecordMutator,
            ILogger<M500ENetworkSettingsBuilder> logger) : base(publicUriBuilder, deviceRecordMutator, logger)
        {

        }

        public override async Task<NetworkSettings> BuildAsync(DeviceRecord deviceRecord, VehicleDeviceProfileBase deviceProfileConfig)
        {
            // The base result must be VehicleNetworkSettings; otherwise the as-cast gives null and
            // the constructor below cannot read it.
            var networkSettings = await base.BuildAsync(deviceRecord, deviceProfileConfig) as VehicleNetworkSettings;

            // SSIDs are decoded from UTF-8 bytes. DistinctBy keeps the first network per name, so
            // two "Patrol" entries yield one hotspot with the first password. A missing profile or
            // network list gives an empty list.
            return new M500ENetworkSettings(networkSettings)
            {
                WiFiHotspots = deviceRecord.VehicleNetworkProfile?.Networks?.Select(x => new VehicleWifiHotspot()
                {
                    SSID = Encoding.UTF8.GetString(x.Ssid),
                    Password = x.KeyText,
                    Hidden = x.Hidden,
                }).DistinctBy(x => x.SSID).ToList() ?? new List<VehicleWifiHotspot>()
            };
        }
    }
}
