/*
 * Device section that carries only the device identifier, as a string element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class DeviceInfo
{
    [XmlElement]
    public string DeviceId { get; set; }
}
