/*
 * Microphones are written inside a MicrophoneList element, one Microphone element each, next to a
 * separate microphone settings element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.Recording
{
    public class VehicleAudioSettings
    {
        [XmlArray("MicrophoneList")]
        [XmlArrayItem("Microphone")]
        public VehicleMicrophone[] Microphones { get; init; }

        [XmlElement]
        public VehicleMicrophoneSettings MicrophoneSettings { get; set; }
    }
}
