using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class Radar
{
    /// <summary>
    /// Written as a "Type" element, and left out when null.
    /// </summary>
    [XmlElement("Type")]
    public int? RadarType { get; set; }
}
