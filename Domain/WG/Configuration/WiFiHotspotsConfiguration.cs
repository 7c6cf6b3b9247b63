using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

/// <summary>
/// Device configuration for SyriRio WiFi hotspots.
/// </summary>
/// <remarks>
/// Modeled after the email with subject "Known wifi APs", dated: 10 April 2023.
/// </remarks>
public class WiFiHotspotsConfiguration
{
    /// <summary>
    /// A collection of SyriRio WiFi hotspots.
    /// </summary>
    /// <remarks>
    /// Modeled after the email with subject "Known wifi APs", dated: 10 April 2023.
    /// </remarks>
    [XmlArray("HotspotList")]
    [XmlArrayItem("Hotspot")]
    public WiFiHotspot[] Hotspots { get; set; }
}
