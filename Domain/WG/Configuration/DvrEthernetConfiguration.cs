/*
 * XML-serializable onboard Ethernet settings, with each property written as a child element named
 * after it.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    /// <summary>
    /// Represents the onboard Ethernet configuration information.
    /// </summary>
    public class DvrEthernetConfiguration
    {
        [XmlElement]
        public string IpAddress { get; set; } = null!;

        [XmlElement]
        public string Netmask { get; set; } = null!;

        [XmlElement]
        public string Gateway { get; set; } = null!;

        /// <summary>
        /// DHCPClient is a value type, so it is always written, while the string settings start as
        /// null until assigned.
        /// </summary>
        [XmlElement]
        public bool DHCPClient { get; set; }

        [XmlElement]
        public string ConnectForLocation { get; set; } = null!;

        [XmlElement]
        public string ConnectForStreaming { get; set; } = null!;
    }
}
