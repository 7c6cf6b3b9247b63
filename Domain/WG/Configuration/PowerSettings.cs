/*
 * Pairs two PowerDetails blocks, LowPower and PowerOff, each holding inactivity timeouts as
 * TimeSpan strings.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class PowerSettings
{
    [XmlElement]
    public PowerDetails LowPower { get; set; }

    [XmlElement]
    public PowerDetails PowerOff { get; set; }
}
