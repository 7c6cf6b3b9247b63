using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

/// <summary>
/// Represents the device's ID, typically the serial number, sometimes with a letter appended to define devices
/// within the same unit e.g. GPM, OBC.
/// </summary>
public class DeviceInfo
{
    /// <summary>
    /// A null value leaves the DeviceId element out of the XML.
    /// </summary>
    [XmlElement]
    public string? DeviceId { get; set; }
}
