/*
 * SVX element choosing the LED shown while recording in covert mode: red or off.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;

public class SvxEnableRecordingIndicationInCovertSettings
{
    [XmlElement]
    public SvxLedIndicator LED { get; set; }

    /// <summary>
    /// Written by member name.
    /// </summary>
    public enum SvxLedIndicator
    {
        Red,
        Off
    }
}
