/*
 * XML-serializable detachable Ethernet settings: wireless type, credentials and device IP address,
 * each written as a child element named after its property and starting as null.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    /// <summary>
    /// Represents the detachable Ethernet configuration information
    /// </summary>
    public class EthernetConfiguration
    {
        [XmlElement]
        public string WirelessType { get; set; } = null!;

        [XmlElement]
        public string User { get; set; } = null!;

        [XmlElement]
        public string Password { get; set; } = null!;

        [XmlElement]
        public string DeviceIpAddress { get; set; } = null!;
    }
}
