/*
 * Defines the XML shape of the recording section: video, event, retention and peer-assisted
 * recording, with nested classes for cameras, streams, IP cameras and connections. XmlSerializer
 * writes elements in declaration order, and arrays become a wrapper with one item per entry.
 * Optional numbers use ShouldSerialize methods, so an unset value is left out.
 */
using System;
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Recording;

/// <summary>
/// Recording settings shared by every device family; each family adds its own triggers and audio
/// settings.
/// </summary>
public abstract class RecordingProperties
{
    /// <summary>
    /// A null element property is left out of the XML rather than written empty.
    /// </summary>
    [XmlElement]
    public VideoSettings VideoRecordingSettings { get; set; }

    [XmlElement]
    public EventSettings Events { get; set; }

    /// <summary>
    /// A string, so the retention window goes out exactly as set, with no format check here.
    /// </summary>
    [XmlElement]
    public string UnprotectedDataRetentionWindow { get; set; }

    [XmlElement]
    public PeerAssistedRecordingSettings PeerAssistedRecording { get; set; }

    public class VideoSettings
    {
        [XmlElement]
        public CameraSettings CameraSettings { get; set; }

        /// <summary>
        /// Written as a Cameras wrapper with one Camera item per entry; a null array omits the
        /// wrapper.
        /// </summary>
        [XmlArray("Cameras")]
        [XmlArrayItem("Camera")]
        public Camera[] Cameras { get; set; }

        /// <summary>
        /// IP cameras use their own IpCameras wrapper and IpCamera items, written after the
        /// built-in cameras.
        /// </summary>
        [XmlArray("IpCameras")]
        [XmlArrayItem("IpCamera")]
        public IpCamera[] IpCameras { get; set; }

        /// <summary>
        /// StreamUpload and EnableStream are strings, not flags, so their text is written
        /// unchanged.
        /// </summary>
        [XmlElement]
        public string StreamUpload { get; set; }

        [XmlElement]
        public string EnableStream { get; set; }
    }

    public class CameraSettings
    {
        [XmlElement]
        public bool EnableHdr { get; set; }

        [XmlElement]
        public bool LensDistortionCorrection { get; set; }

        [XmlElement]
        public bool SyririoLogo { get; set; }

        [XmlElement]
        public bool TimeStampWatermark { get; set; }

        [XmlElement]
        public bool DeviceIdWatermark { get; set; }
    }

    public class Camera
    {
        [XmlElement]
        public string Name { get; set; }

        [XmlElement]
        public string SelectPermissions { get; set; }

        [XmlElement]
        public CameraStream PrimaryStream { get; set; }

        [XmlElement]
        public CameraStream SecondaryStream { get; set; }
    }

    public class CameraStream
    {
        [XmlElement]
        public string Resolution { get; set; }

        [XmlElement]
        public string Quality { get; set; }

        /// <summary>
        /// A double, so fractional rates keep their decimals; an unset rate is written as 0.
        /// </summary>
        [XmlElement]
        public double FrameRate { get; set; }
    }

    public class EventSettings
    {
        /// <summary>
        /// The event durations are strings written as given, while the bool flags below are always
        /// written.
        /// </summary>
        [XmlElement]
        public string PreEvent { get; set; }

        [XmlElement]
        public string PeriodicAlert { get; set; }

        [XmlElement]
        public string MaxEventTime { get; set; }

        [XmlElement]
        public bool AllowSnapshots { get; set; }

        [XmlElement]
        public bool AllowBookmarks { get; set; }

        [XmlElement]
        public bool AllowPriorityUpload { get; set; }

        [XmlElement]
        public bool IncludeBackgroundVideo { get; set; }

        /// <summary>
        /// Only vehicles set it; left out when unset.
        /// </summary>
        [XmlElement]
        public int? UsbReexportOlderThan { get; set; }

        /// <summary>
        /// XmlSerializer finds this method by its ShouldSerialize prefix plus the property name, so
        /// renaming either one stops the omission.
        /// </summary>
        public bool ShouldSerializeUsbReexportOlderThan() => UsbReexportOlderThan.HasValue;
    }

    /// <summary>
    /// Version 1 sends GroupId; version 2 sends PARVersion, GroupKey, IdentityToken and TimeWindow.
    /// Unset members are left out.
    /// </summary>
    public class PeerAssistedRecordingSettings
    {
        [XmlElement]
        public AdvertisementPolicySettings AdvertisementPolicy { get; set; }

        [XmlElement]
        public EventPolicySettings EventPolicy { get; set; }

        /// <summary>
        /// Guid is not nullable, so this element is written on every serialisation, whether set or
        /// not.
        /// </summary>
        [XmlElement]
        public Guid Guid { get; set; }

        [XmlElement]
        public int? PARVersion { get; set; }

        public bool ShouldSerializePARVersion() => PARVersion.HasValue;

        [XmlElement]
        public Guid? GroupKey { get; set; }

        public bool ShouldSerializeGroupKey() => GroupKey.HasValue;

        /// <summary>
        /// XmlSerializer omits null strings, so IdentityToken and TimeWindow stay out when unset
        /// without needing a ShouldSerialize method.
        /// </summary>
        [XmlElement]
        public string IdentityToken { get; set; }

        [XmlElement]
        public string TimeWindow { get; set; }

        /// <summary>
        /// For example, GroupId 5 with PARVersion and GroupKey null writes GroupId only, while
        /// PARVersion 2 with GroupId null drops GroupId.
        /// </summary>
        [XmlElement]
        public int? GroupId { get; set; }

        public bool ShouldSerializeGroupId() => GroupId.HasValue;

        public class AdvertisementPolicySettings
        {
            [XmlElement]
            public bool Enable { get; set; }

            [XmlElement]
            public string AdvertiseMax { get; set; }

            [XmlElement]
            public string UndockDelay { get; set; }
        }

        public class EventPolicySettings
        {
            [XmlElement]
            public bool Enable { get; set; }

            /// <summary>
            /// DetectionThreshold and MinRssi are plain ints, so they are always written, as 0 when
            /// unset.
            /// </summary>
            [XmlElement]
            public int DetectionThreshold { get; set; }

            [XmlElement]
            public int MinRssi { get; set; }
        }
    }

    public class IpCamera
    {
        [XmlElement]
        public string Name { get; set; }

        [XmlElement]
        public string Type { get; set; }

        [XmlElement]
        public string SelectPermissions { get; set; }

        [XmlElement]
        public CameraStream PrimaryStream { get; set; }

        [XmlElement]
        public string DeviceIpAddress { get; set; }

        [XmlElement]
        public string User { get; set; }

        [XmlElement]
        public string Password { get; set; }

        [XmlElement]
        public Connection Connection { get; set; }
    }

    public class Connection
    {
        [XmlElement]
        public string Type { get; set; }

        /// <summary>
        /// StreamPort is always written, as 0 when unset; StreamURI is left out when null.
        /// </summary>
        [XmlElement]
        public int StreamPort { get; set; }

        [XmlElement]
        public string StreamURI { get; set; }
    }
}
