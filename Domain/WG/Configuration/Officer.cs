/*
 * Extends the shared officer fields with per-officer network switches, written as a Network child
 * element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    public class Officer : OfficerBase
    {
        [XmlElement]
        public OfficerNetwork Network { get; set; }
    }
}
