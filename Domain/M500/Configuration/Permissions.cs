/*
 * Flags for setting date/time and radar type, plus a free-text video access value.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class Permissions
{
    [XmlElement]
    public bool SetDateTime { get; set; }

    [XmlElement]
    public bool SetRadarType { get; set; }
    [XmlElement]
    public string VideoAccess { get; set; }
}
