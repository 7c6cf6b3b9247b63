/*
 * XML element saying whether privacy mode is allowed, with its maximum duration and periodic alert
 * as plain strings.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn;

public class PrivacyMode
{
    [XmlElement]
    public bool Allow { get; set; }

    [XmlElement]
    public string MaxDuration { get; set; }

    [XmlElement]
    public string PeriodicAlert { get; set; }
}
