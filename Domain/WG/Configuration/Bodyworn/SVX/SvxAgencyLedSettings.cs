/*
 * SVX LED element: the front LED off flag and the covert recording indicator setting.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;

public class SvxAgencyLedSettings
{
    [XmlElement]
    public bool FrontLedOff { get; set; }

    [XmlElement]
    public SvxEnableRecordingIndicationInCovertSettings EnableRecordingIndicationInCovert { get; set; }
}
