/*
 * Two PowerDetails instances, serialized as LowPower and PowerOff elements of the same shape.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class PowerSettings
{
    [XmlElement]
    public PowerDetails LowPower { get; set; }
    [XmlElement]
    public PowerDetails PowerOff { get; set; }
}
