/*
 * Wireless type, user, password and device IP address, each written as a string element exactly as
 * stored.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class EthernetConfiguration
{
    [XmlElement]
    public string WirelessType { get; set; }

    [XmlElement]
    public string User { get; set; }

    [XmlElement]
    public string Password { get; set; }

    [XmlElement]
    public string DeviceIpAddress { get; set; }
}
