using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

/// <summary>
/// Device configuration for SyriRio WiFi hotspots.
/// </summary>
/// <remarks>
/// Modeled after the email with subject "Known wifi APs", dated: 10 April 2023.
/// </remarks>
public class WiFiHotspot
{
    /// <summary>
    /// Configures a friendly name to apply to the hotspot such as what location the hotspot could be associated with.
    /// </summary>
    /// <remarks>
    /// Modeled after the email with subject "Known wifi APs", dated: 10 April 2023.
    /// </remarks>
    [XmlElement]
    public string FriendlyName { get; set; }

    /// <summary>
    /// A maximum of 256 characters identifying the network. This can be every possible character from 0x00 to 0xff, 
    /// but who chooses SSI based on strange binary values only?!
    /// </summary>
    [XmlElement]
    public string SSID { get; set; }

    /// <summary>
    /// A maximum of 256 characters used for WPA personal security.
    /// </summary>
    [XmlElement]
    public string Password { get; set; }
}
