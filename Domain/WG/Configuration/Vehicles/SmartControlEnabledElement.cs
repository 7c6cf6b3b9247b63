/*
 * Maps to an element whose platform attribute holds Platform and whose text is true or false.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles
{
    public class SmartControlEnabledElement
    {
        [XmlAttribute("platform")]
        public string Platform { get; set; }

        [XmlText]
        public bool Value { get; set; }
    }
}
