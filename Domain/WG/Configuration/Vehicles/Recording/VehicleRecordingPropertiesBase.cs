/*
 * Abstract base that adds vehicle audio settings and an officer login flag to the general
 * recording properties; the M500 and M500E recording types derive from it.
 */
using System.Xml.Serialization;
using Minotor.Boundary.Domain.WG.Configuration.Recording;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.Recording
{
    public abstract class VehicleRecordingPropertiesBase : RecordingProperties
    {
        [XmlElement]
        public VehicleAudioSettings AudioRecordingSettings { get; set; }

        [XmlElement] 
        public bool OfficerLoginRequired { get; set; }
    }
}
