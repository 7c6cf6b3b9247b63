/*
 * Vehicle recording settings whose trigger block uses the M500E trigger type, which adds an
 * Aux3Input trigger.
 */
using Minotor.Boundary.Domain.WG.Configuration.Vehicles.Recording;
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500E;

public class M500ERecordingProperties : VehicleRecordingPropertiesBase
{
    [XmlElement]
    public M500EAutoStartStopTriggerSettings AutoStartStopTriggers { get; set; }
}
