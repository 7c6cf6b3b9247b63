/*
 * SVX button element: the long-press duration, then the programmable buttons, each written as a
 * ProgrammableButton item inside ProgrammableButtonsList.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;

public class SvxButtons
{
    /// <summary>
    /// In milliseconds.
    /// </summary>
    [XmlElement]
    public int LongPressDuration { get; set; }

    [XmlArray("ProgrammableButtonsList")]
    [XmlArrayItem("ProgrammableButton")]
    public SvxProgrammableButton[] ProgrammableButtonsList { get; set; }
}
