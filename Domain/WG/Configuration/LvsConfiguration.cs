/*
 * Groups the LVS server address, control port and on/off feature switches into one configuration
 * element. Each bool and the port is always written, as false or 0 when unset.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class LvsConfiguration
{
    [XmlElement]
    public string LvsServerIp { get; set; }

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
