using _Recording = Minotor.Boundary.Domain.WG.Configuration.Vehicles.Recording;
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500;

/// <summary>
/// Adds the M500 trigger set and the stop-confirmation flag to the vehicle recording base.
/// </summary>
public class M500RecordingProperties : _Recording.VehicleRecordingPropertiesBase
{
    /// <summary>
    /// The M500 trigger set adds wireless-mic and group-member triggers to the shared ones.
    /// </summary>
    [XmlElement]
    public M500AutoStartStopTriggerSettings AutoStartStopTriggers { get; set; }

    /// <summary>
    /// Checks if the device will request input from an officer before stopping a recording.
    /// </summary>
    /// <remarks>
    /// Modeled after the email with subject "Adding new SyriRio device schema", dated: 23 December 2022.
    /// </remarks>
    [XmlElement]
    public bool RecordStopConfirmation { get; set; }
}
