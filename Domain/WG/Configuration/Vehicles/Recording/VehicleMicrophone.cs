/*
 * One microphone entry: its name as an attribute, mode and mute options, a custom name and nested
 * audio settings.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.Recording
{
    public class VehicleMicrophone
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlElement]
        public string Mode { get; set; }

        [XmlElement]
        public bool AllowMicMute { get; set; }

        /// <summary>
        /// Nullable without a ShouldSerialize method, so a null value is written as a nil element.
        /// </summary>
        [XmlElement]
        public bool? ActivateMicOnRecord { get; set; }

        [XmlElement]
        public string CustomMicName { get; set; }

        /// <summary>
        /// Nests VehicleAudioSettings, which can list microphones again; a null value ends the
        /// nesting.
        /// </summary>
        [XmlElement]
        public VehicleAudioSettings AudioRecordingSettings { get; set; }
    }
}
