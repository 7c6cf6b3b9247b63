/*
 * Two permission switches plus a video access mode string.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class Permissions
{
    [XmlElement]
    public bool SetDateTime { get; set; }

    [XmlElement]
    public bool SetRadarType { get; set; }

    /// <summary>
    /// Defaults to sinceLogin, which stays in place when the XML being read lacks this element.
    /// </summary>
    [XmlElement]
    public string VideoAccess { get; set; } = "sinceLogin";
}
