/*
 * Wraps the microphone settings in an audio settings element of the device XML.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn;

public class BwcCommonAudioSettings
{
    [XmlElement]
    public BwcCommonMicrophoneSettings MicrophoneSettings { get; set; }
}
