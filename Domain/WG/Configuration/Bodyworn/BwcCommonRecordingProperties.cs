using System.Xml.Serialization;
using Minotor.Boundary.Domain.WG.Configuration.Recording;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn;

/// <summary>
/// Adds the record button confirmations and hold times to the shared recording properties.
/// </summary>
public abstract class BwcCommonRecordingProperties : RecordingProperties
{
    [XmlElement]
    public bool RecordStartConfirmation { get; set; }

    [XmlElement]
    public bool RecordStopConfirmation { get; set; }

    [XmlElement]
    public string StartRecordButtonHoldTime { get; set; }

    [XmlElement]
    public string StopRecordButtonHoldTime { get; set; }
}
