/*
 * Radar type number written as a Type element; null is written as a nil element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class Radar
{
    [XmlElement("Type")]
    public int? RadarType { get; set; }
}
