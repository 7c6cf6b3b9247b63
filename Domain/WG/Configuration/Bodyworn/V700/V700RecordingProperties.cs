/*
 * V700 recording element, adding group triggers, a manual stop flag and audio settings after the
 * shared body-worn recording properties.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.V700;

public class V700RecordingProperties : BwcCommonRecordingProperties
{
    [XmlElement]
    public V700AutoStartStopTriggerSettings AutoStartStopTriggers { get; set; }

    [XmlElement]
    public bool AllowManualStop { get; set; }

    [XmlElement]
    public BwcCommonAudioSettings AudioRecordingSettings { get; set; }
}
