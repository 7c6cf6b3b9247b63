/*
 * Three SVX covert flags written as XML elements: Value, ForwardToRadio and FrontSpeakerOn.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;

public class SvxAllowCovert
{
    [XmlElement]
    public bool Value { get; set; }

    [XmlElement]
    public bool ForwardToRadio { get; set; }

    [XmlElement]
    public bool FrontSpeakerOn { get; set; }
}
