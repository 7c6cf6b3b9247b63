using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn;

/// <summary>
/// What the device may do over Wi-Fi, in the same strings as the Lte element ("Auto"/"None").
/// </summary>
public class BwcCommonWiFiConfiguration
{
    [XmlElement]
    public string ConnectForLocation { get; set; }

    [XmlElement]
    public string ConnectForStreaming { get; set; }

    [XmlElement]
    public string ConnectForUpload { get; set; }

    [XmlElement]
    public string EventTypesToUpload { get; set; }
}
