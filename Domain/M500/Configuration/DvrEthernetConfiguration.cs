/*
 * Wired recorder network settings: address, netmask and gateway as raw strings, plus a DHCPClient
 * flag.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class DvrEthernetConfiguration
{
    [XmlElement]
    public string IpAddress { get; set; }

    [XmlElement]
    public string Netmask { get; set; }

    [XmlElement]
    public string Gateway { get; set; }

    [XmlElement]
    public bool DHCPClient { get; set; }
}
