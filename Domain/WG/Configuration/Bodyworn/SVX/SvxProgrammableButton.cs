/*
 * One programmable SVX button: its name and its short-press and long-press functions, all written
 * as strings.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;

public class SvxProgrammableButton
{
    [XmlElement]
    public string Name { get; set; }

    [XmlElement]
    public string ShortPressFunction { get; set; }

    [XmlElement]
    public string LongPressFunction { get; set; }
}
