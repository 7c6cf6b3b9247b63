/*
 * Display section that wraps the on-screen text toggles in an OnScreenTextManagement element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class DisplaySettings
{
    [XmlElement]
    public OnScreenTextManagement OnScreenTextManagement { get; set; }
}
