using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    /// <summary>
    /// Represents the cellular information for the device. This includes the APN information as well as
    /// whether to allow roaming, set the service types for upload and streaming.
    /// </summary>
    public class LteConfiguration
    {
        /// <summary>
        /// Has no ShouldSerialize method, so null is written as a nil element, not omitted.
        /// </summary>
        [XmlElement]
        public bool? RoamingEnable { get; set; }

        [XmlElement]
        public string ConnectForLocation { get; set; } = null!;

        [XmlElement]
        public string ConnectForStreaming { get; set; } = null!;

        [XmlElement]
        public string ConnectForUpload { get; set; } = null!;

        /// <summary>
        /// First: - Live | Event
        /// </summary>
        [XmlElement]
        public string EventTypesToUpload { get; set; } = null!;

        /// <summary>
        /// Nests the APNs element, which holds a single APN.
        /// </summary>
        [XmlElement]
        public ApnsConfiguration APNs { get; set; } = null!;
    }
}
