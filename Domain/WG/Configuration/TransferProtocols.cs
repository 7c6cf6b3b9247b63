/*
 * Transports goes into an attribute, and Value becomes the element's text content.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    public class TransferProtocols
    {
        [XmlAttribute("Transports")]
        public string Transports { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
