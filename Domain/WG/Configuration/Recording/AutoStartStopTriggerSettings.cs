using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Recording;

/// <summary>
/// Base class for configuration that monitors input external to a squad's network of devices to control 
/// start/stop of recording.
/// </summary>
public class AutoStartStopTriggerSettings
{
    /// <summary>
    /// Gets the configuration to remind the officer to stop recording after predefined inactivity. A 
    /// confirmation request appears on the device display. This setting cannot initiate a trigger 
    /// to stop recording.
    /// </summary>
    [XmlElement]
    public AutoStartStopTrigger PromptStopTime { get; set; }

    /// <summary>
    /// Gets the configuration to monitor the emergency light switch.
    /// </summary>
    [XmlElement]
    public AutoStartStopTriggerWithAutoStop EmergencyLights { get; set; }

    /// <summary>
    /// Gets the configuration to monitor the siren switch.
    /// </summary>
    [XmlElement]
    public AutoStartStopTriggerWithAutoStop Siren { get; set; }

    /// <summary>
    /// Gets the configuration to monitor a start/stop via the AUX 1 input on the I/O Cable.
    /// </summary>
    [XmlElement]
    public AutoStartStopTriggerWithAutoStop Aux1Input { get; set; }

    /// <summary>
    /// Gets the configuration to monitor a start/stop via the AUX 2 input on the I/O Cable.
    /// </summary>
    [XmlElement]
    public AutoStartStopTriggerWithAutoStop Aux2Input { get; set; }


    /// <summary>
    /// Gets whether or not to start recording when a crash has been detected.
    /// </summary>
    [XmlElement]
    public bool Crash { get; set; }

    /// <summary>
    /// Gets whether or not to start recording when a specified speed limit has been exceeded.
    /// </summary>
    [XmlElement]
    public bool ExcessiveSpeed { get; set; }

    /// <summary>
    /// Gets the speed limit to trigger auto start on when ExcessiveSpeed is true.
    /// </summary>
    [XmlElement]
    public int? Speed { get; set; }

    /// <summary>
    /// Leaves Speed out when null. ExcessiveSpeed is written either way, so a true flag can appear
    /// without a limit.
    /// </summary>
    public bool ShouldSerializeSpeed()
    {
        // For example, Speed = 65 writes <Speed>65</Speed>, and Speed = null writes no element.
        return Speed.HasValue;
    }
}
