using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class Radar
{
    /// <summary>
    /// Written as a "Type" element, with xsi:nil when null.
    /// </summary>
    [XmlElement("Type")]
    public int? RadarType { get; set; }
}
