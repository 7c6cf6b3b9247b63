/*
 * Builds the network settings sent to body-worn cameras. It takes the public host and port and the
 * DNS settings from the profile through the base-class helpers. It then gathers Wi-Fi networks
 * from the assigned operator and from the device's Wi-Fi profile, and filters them. Each network
 * left is converted to a hotspot by the injected mutator, and later duplicates by SSID are
 * dropped. Subclasses change which networks pass by overriding FilterWifiNetwork.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.DeviceConfig.Mutators;

namespace Minotor.Boundary.DeviceConfig.Bodyworn
{
    public class BwcCommonNetworkSettingsBuilder : NetworkSettingsBuilderBase<BwcCommonProfileConfig>, INetworkSettingsBuilder<BwcCommonProfileConfig>
    {
        private readonly IWifiProfileNetworkRecordMutator _wifiProfileNetworkRecordMutator;

        public BwcCommonNetworkSettingsBuilder(
            IPublicUriBuilder publicUriBuilder,
            IWifiProfileNetworkRecordMutator wifiProfileNetworkRecordMutator)
            : base(publicUriBuilder)
        {
            _wifiProfileNetworkRecordMutator = wifiProfileNetworkRecordMutator;
        }

        public override async Task<NetworkSettings> BuildAsync(
            DeviceRecord deviceRecord,
            BwcCommonProfileConfig deviceProfileConfig)
        {
            var publicUri = await BuildPublicUriAsync(deviceProfileConfig);

            var dnsInfo = BuildDnsSettings(deviceProfileConfig);

            var wifiNetworks = new List<WifiNetwork>();

            if (deviceRecord.AssignedOperator?.WifiNetworks != null)
            {
                // Operator networks go in first, so when an SSID also appears in the Wi-Fi profile
                // the operator's entry is kept, because DistinctBy keeps the first occurrence;
                // entries whose Network is null are skipped.
                wifiNetworks.AddRange(deviceRecord.AssignedOperator.WifiNetworks.Where(x => x.Network != null).Select(x => x.Network));
            }

            // Handle DeviceRecord.WifiProfile (can be null)
            if (deviceRecord.WifiProfile?.Networks != null)
            {
                wifiNetworks.AddRange(deviceRecord.WifiProfile.Networks.Where(x => x.Network != null).Select(x => x.Network));
            }

            // With no Wi-Fi profile, Wi-Fi download is off. The SSID used for de-duplication is
            // the one produced by the mutator's conversion.
            var networkSettings = new BwcCommonNetworkSettings(
                publicUri.Host,
                publicUri.Port,
                dnsInfo)
            {
                EnableWiFiDownload = deviceRecord.WifiProfile?.EnableWifiDownload ?? false,
                WiFiHotspots = wifiNetworks
                    .Where(FilterWifiNetwork)
                    .Select(x => _wifiProfileNetworkRecordMutator.Convert(x))
                    .DistinctBy(x => x.SSID)
                    .ToArray()
            };

            return networkSettings;
        }

        protected virtual bool FilterWifiNetwork(
            WifiNetwork network)
        {
            // Only WPA and WPA2 PSK networks can pass, and those flagged Ignore24xxMhz are then
            // dropped; for example, wpa2_psk with the flag set returns false, and any other
            // security type returns false.
            if (network.Security.Equals(WifiSecurity.wpa2_psk) || network.Security.Equals(WifiSecurity.wpa_psk))
            {
                return !network.Ignore24xxMhz;
            }

            return false;
        }
    }
}
