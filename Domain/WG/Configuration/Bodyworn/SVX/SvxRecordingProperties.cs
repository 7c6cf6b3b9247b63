/*
 * SVX recording element, adding audio settings and privacy mode after the shared body-worn
 * recording properties.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;

public class SvxRecordingProperties : BwcCommonRecordingProperties
{
    [XmlElement]
    public BwcCommonAudioSettings AudioRecordingSettings { get; set; }

    [XmlElement]
    public PrivacyMode PrivacyMode { get; set; }
}
