using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500E;

/// <summary>
/// Device configuration for SyriRio M500E cameras.
/// </summary>
/// <remarks>
/// Modeled after the email with subject "Adding new SyriRio device schema", dated: 23 December 2022.
/// </remarks>
[XmlRoot("SystemConfig", IsNullable = false)]
public class M500EConfiguration : VehicleConfigurationBase
{
    /// <summary>
    /// The M500E network configuration adds Wi-Fi hotspots and backend connectivity.
    /// </summary>
    [XmlElement]
    public M500ENetworkConfiguration NetworkConfiguration { get; set; }

    /// <summary>
    /// Gets the device specific system info for the device.
    /// </summary>
    [XmlElement]
    public M500ESystemInfo SystemInfo { get; set; }

    /// <summary>
    /// Gets the device specific recording settings for the device.
    /// </summary>
    [XmlElement]
    public M500ERecordingProperties RecordingProperties { get; set; }

    /// <summary>
    /// Uses the same Collaboration element as the M500.
    /// </summary>
    [XmlElement]
    public Collaboration Collaboration { get; set; }
}
