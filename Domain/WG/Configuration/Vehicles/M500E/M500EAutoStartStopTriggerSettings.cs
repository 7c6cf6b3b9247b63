using Minotor.Boundary.Domain.WG.Configuration.Recording;
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500E;

/// <summary>
/// Enables start/stop configuration of the M500E device.
/// </summary>
public class M500EAutoStartStopTriggerSettings : AutoStartStopTriggerSettings
{
    /// <summary>
    /// Controls how the device monitors the AUX 3 input on the I/O Cable.
    /// </summary>
    [XmlElement]
    public AutoStartStopTriggerWithAutoStop Aux3Input { get; set; }
}
