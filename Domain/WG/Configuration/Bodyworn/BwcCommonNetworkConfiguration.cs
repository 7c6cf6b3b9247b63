using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn;

/// <summary>
/// Adds the Wi-Fi download flag, the Wi-Fi connect options and the known hotspots to the shared
/// network elements.
/// </summary>
public class BwcCommonNetworkConfiguration : NetworkConfiguration
{
    [XmlElement]
    public bool EnableWiFiDownload { get; set; }

    [XmlElement]
    public BwcCommonWiFiConfiguration WiFi { get; set; }

    [XmlElement]
    public WiFiHotspotsConfiguration WiFiHotspots { get; set; }
}
