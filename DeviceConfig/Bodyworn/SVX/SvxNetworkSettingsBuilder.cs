/*
 * Same body-worn network settings build, with a looser Wi-Fi filter.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.DeviceConfig.Mutators;

namespace Minotor.Boundary.DeviceConfig.Bodyworn.SVX
{
    public class SvxNetworkSettingsBuilder : BwcCommonNetworkSettingsBuilder
    {
        public SvxNetworkSettingsBuilder(IPublicUriBuilder publicUriBuilder, IWifiProfileNetworkRecordMutator wifiProfileNetworkRecordMutator)
            : base(publicUriBuilder, wifiProfileNetworkRecordMutator)
        {
        }

        /// <summary>
        /// Keeps every WPA or WPA2 PSK network, including those flagged Ignore24xxMhz, which the
        /// base filter would drop.
        /// </summary>
        protected override bool FilterWifiNetwork(WifiNetwork network)
        {
            return network.Security.Equals(WifiSecurity.wpa2_psk) || network.Security.Equals(WifiSecurity.wpa_psk);
        }
    }
}
