/*
 * V700 officer entry, adding a network element to the shared officer fields.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.V700;

public class V700Officer : OfficerBase
{
    [XmlElement]
    public V700OfficerNetwork Network { get; set; }
}
