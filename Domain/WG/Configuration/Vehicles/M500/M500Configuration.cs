using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500;

/// <summary>
/// Device configuration for SyriRio M500 cameras.
/// </summary>
/// <remarks>
/// Modeled after the email with subject "Adding new SyriRio device schema", dated: 23 December 2022.
/// </remarks>
[XmlRoot("SystemConfig", IsNullable = false)]
public class M500Configuration : VehicleConfigurationBase
{
    /// <summary>
    /// Each vehicle model declares its own typed network, system info and recording properties. The
    /// element names stay the same while the content differs by model.
    /// </summary>
    [XmlElement]
    public VehicleNetworkConfiguration NetworkConfiguration { get; set; }

    /// <summary>
    /// Gets the device specific system info for the device.
    /// </summary>
    [XmlElement]
    public M500SystemInfo SystemInfo { get; set; }

    /// <summary>
    /// Gets the device specific recording settings for the device.
    /// </summary>
    [XmlElement]
    public M500RecordingProperties RecordingProperties { get; set; }

    /// <summary>
    /// Collaboration is declared on each model rather than on the base.
    /// </summary>
    [XmlElement]
    public Collaboration Collaboration { get; set; }
}
