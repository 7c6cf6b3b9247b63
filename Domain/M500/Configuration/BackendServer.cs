/*
 * Backend server entry whose only data is the "type" XML attribute.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class BackendServer
{
    [XmlAttribute("type")]
    public string Type { get; set; }
}
