using System.Xml.Serialization;
using Minotor.Boundary.Domain.WG.Configuration.Recording;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500;

/// <summary>
/// Enables start/stop configuration of the M500 device.
/// </summary>
public class M500AutoStartStopTriggerSettings : AutoStartStopTriggerSettings
{
    /// <summary>
    /// Start/stop configuration that monitors whether to start recording on  Squad Member audio trigger and stop when 
    /// the audio trigger has stopped.
    /// </summary>
    [XmlElement]
    public bool WirelessMic { get; set; }

    /// <summary>
    /// Start/stop configuration that monitors whether to start recording on Squad Member start trigger.
    /// </summary>
    [XmlElement]
    public bool GroupMemberStart { get; set; }

    /// <summary>
    /// Start/stop configuration that monitors whether to stop recording on Squad Member stop trigger.
    /// </summary>
    [XmlElement]
    public bool GroupMemberStop { get; set; }
}
