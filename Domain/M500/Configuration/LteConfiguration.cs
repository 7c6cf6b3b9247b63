using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class LteConfiguration
{
    /// <summary>
    /// Nullable with no ShouldSerialize method, so null is written as a nil element, not left out.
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
