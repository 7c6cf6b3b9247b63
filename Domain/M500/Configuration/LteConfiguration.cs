using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class LteConfiguration
{
    /// <summary>
    /// Nullable, so a null value leaves the element out of the XML.
    /// </summary>
    [XmlElement]
    public bool? RoamingEnable { get; set; }

    [XmlElement]
    public string ConnectForLocation { get; set; }

    [XmlElement]
    public string ConnectForStreaming { get; set; }

    [XmlElement]
    public string ConnectForUpload { get; set; }

    [XmlElement]
    public string EventTypesToUpload { get; set; }
}
