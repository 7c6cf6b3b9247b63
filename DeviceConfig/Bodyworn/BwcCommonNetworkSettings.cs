namespace Minotor.Boundary.DeviceConfig.Bodyworn
{
    /// <summary>
    /// Network settings shared by body-worn cameras, adding Wi-Fi download and the allowed
    /// hotspots.
    /// </summary>
    public class BwcCommonNetworkSettings : NetworkSettings
    {
        /// <summary>
        /// Indicates whether the device should be allowed to download media files over Wi-Fi.
        /// </summary>
        public bool EnableWiFiDownload { get; init; }

        /// <summary>
        /// Gets or initializes the list of Wi-Fi hotspots available for the device to connect to.
        /// </summary>
        public IList<WifiHotspot> WiFiHotspots { get; init; } = new List<WifiHotspot>();

        public BwcCommonNetworkSettings(string primaryHost, int primaryPort, DnsSettings dns)
            : base(primaryHost, primaryPort, dns)
        {

        }
    }
}
