using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles;

/// <summary>
/// Hidden has no attribute but is still written as an element, after the base hotspot fields.
/// </summary>
public class VehicleWiFiHotspot : WiFiHotspot
{
    /// <summary>
    /// Configures the whether or not the device will connect to an access point if it's SSID is hidden. When the value
    /// is set to true, an SSID must be supplied.
    /// </summary>
    /// <remarks>
    /// Modeled after the email with subject "Known wifi APs", dated: 10 April 2023.
    /// </remarks>
    public bool Hidden { get; set; }
}
