/*
 * LVS server address and control port, plus flags for display, sound and confirmation and for
 * allowing live audio and video streaming.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class LvsConfiguration
{
    [XmlElement]
    public string LvsServerIp { get; set; }

    /// <summary>
    /// This int is not nullable, so a missing element leaves it at 0.
    /// </summary>
    [XmlElement]
    public int LvsCtlPort { get; set; }

    [XmlElement]
    public bool LvsDisplay { get; set; }

    [XmlElement]
    public bool LvsSound { get; set; }

    [XmlElement]
    public bool LvsConfirmation { get; set; }

    [XmlElement]
    public bool AllowLiveAudioStreaming { get; set; }

    [XmlElement]
    public bool AllowLiveVideoStreaming { get; set; }
}
