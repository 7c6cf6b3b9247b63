using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Recording;

/// <summary>
/// Represents the configuration of an application trigger that automatically begins recording footage.
/// </summary>
public class AutoStartStopTrigger
{
    /// <summary>
    /// Represents the value of the element.
    /// </summary>
    /// <example>
    /// <Siren delay="10">true</Siren>
    /// </example>
    [XmlText]
    public bool Value { get; set; }

    /// <summary>
    /// Represents a TimeSpan string that represents the time to wait before triggering an action. 
    /// </summary>
    /// <example>
    /// <Siren delay="10">true</Siren>
    /// </example>
    [XmlAttribute("delay")]
    public string Delay;
}
