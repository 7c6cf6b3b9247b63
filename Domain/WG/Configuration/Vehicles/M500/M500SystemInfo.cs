/*
 * Shared system settings plus two M500-specific flags, always written as true or false.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500;

public class M500SystemInfo : SystemInfo
{
    [XmlElement]
    public bool AllowCovert { get; set; }

    [XmlElement]
    public bool BlankScreenOnMovement { get; set; }
}
