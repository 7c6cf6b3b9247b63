/*
 * Button and motion inactivity settings, kept as strings this type does not parse.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class PowerDetails
{
    [XmlElement]
    public string ButtonInactivity { get; set; }

    [XmlElement]
    public string MotionInactivity { get; set; }
}
