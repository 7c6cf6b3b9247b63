using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Recording;

/// <summary>
/// Adds the stop attribute. As a plain bool it is always written, so stop="false" appears even when
/// unset.
/// </summary>
public class AutoStartStopTriggerWithAutoStop : AutoStartStopTrigger
{
    /// <summary>
    /// Represents a value that indicates if the device should end recording after the trigger's specified state 
    /// has been met.
    /// </summary>
    /// <example>
    ///     <EmergencyLights stop="true" delay="00:01:30">true</EmergencyLights>
    ///     <Siren delay="00:01:30">true</Siren>
    /// </example>
    [XmlAttribute("stop")]
    public bool Stop;
}
