/*
 * XML element for the primary microphone: the mic mode, whether muting and continuous muting are
 * allowed, and the continuous mute limit and alert. The limit and alert are strings written as
 * given.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn;

public class BwcCommonMicrophoneSettings
{
    [XmlElement]
    public PrimaryMicMode PrimaryMicMode { get; set; }

    [XmlElement]
    public bool AllowPrimaryMicMute { get; set; }

    [XmlElement]
    public bool AllowPrimaryMicContinuousMute { get; set; }

    [XmlElement]
    public string MaxPrimaryMicContinuousMute { get; set; }

    [XmlElement]
    public string PrimaryMicContinuousMutePeriodicAlert { get; set; }
}
