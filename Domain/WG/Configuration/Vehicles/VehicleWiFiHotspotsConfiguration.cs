using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles;

/// <summary>
/// Same HotspotList/Hotspot layout as WiFiHotspotsConfiguration, with entries that add Hidden. A
/// null array writes no HotspotList.
/// </summary>
public class VehicleWiFiHotspotsConfiguration
{
    /// <summary>
    /// A collection of SyriRio WiFi hotspots.
    /// </summary>
    /// <remarks>
    /// Modeled after the email with subject "Known wifi APs", dated: 10 April 2023.
    /// </remarks>
    [XmlArray("HotspotList")]
    [XmlArrayItem("Hotspot")]
    public VehicleWiFiHotspot[] Hotspots { get; set; }
}
