/*
 * Holds one device profile's settings as mutable properties grouped by name prefix, with nested
 * camera, stream and enum types describing their values. Network builders read the upload server,
 * port and DNS fields, and vehicle profiles extend the class with more fields. Enum members tagged
 * with EnumMember carry the string form used by serializers that honour that attribute; the other
 * enums have no such mapping.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Minotor.Boundary.DeviceConfig;

public class DeviceProfileWGConfig
{
    public string TimeZone { get; set; }
    public string Locale { get; set; }
    public bool OtherAllowCovertMode { get; set; }

    public bool CameraRatf { get; set; }
    public RatfRetentionPolicies CameraRatfRetentionPolicy { get; set; }
    public int CameraRatfRetentionPolicyTimeWindowDays { get; set; }
    public bool CameraStopConfirmation { get; set; }
    public bool CameraAllowPriorityUpload { get; set; }
    public bool CameraLensDistortionCorrection { get; set; }
    public bool CameraIncludeBackgroundVideo { get; set; }
    public Camera CameraFront { get; set; }

    public bool WatermarkShowCompanyLogo { get; set; }
    public bool WatermarkShowTimeStamp { get; set; }
    public bool WatermarkShowDeviceId { get; set; }

    public int RecReminderAlerts { get; set; }
    public int PreEventRecording { get; set; }
    public IList<string> SelectedEventTags { get; set; }
    public bool UserLoginRequired { get; set; }

    /// <summary>
    /// UploadServer and UploadServerPort go to BuildEmapiUriAsync. A blank host or an unset (0)
    /// port falls back to the stored public address.
    /// </summary>
    public string UploadServer { get; set; }
    public int UploadServerPort { get; set; }
    public string DnsServer { get; set; }
    /// <summary>
    /// Nullable, so an unset value stays distinct from an explicit false.
    /// </summary>
    public bool? StreamOutsideRecording { get; set; }

    public class Camera
    {
        public Stream Primary { get; set; }
        public Stream Secondary { get; set; }
        /// <summary>
        /// Null when no permission mode is given, since the enum has no member meaning unset.
        /// </summary>
        public CameraUserPermissions? UserPermissions { get; set; }
    }

    /// <summary>
    /// Carries only a primary stream, unlike Camera, which also has a secondary one.
    /// </summary>
    public class IpCamera
    {
        public Stream Primary { get; set; }
        public CameraUserPermissions? UserPermissions { get; set; }
    }

    public class Stream
    {
        public Resolution Resolution { get; set; }
        public Quality Quality { get; set; }
        public double FrameRate { get; set; }
    }

    /// <summary>
    /// An EnumMember-aware serializer writes and reads these strings rather than the member names,
    /// so renaming a member keeps its wire value but changing a string does not.
    /// </summary>
    public enum CameraUserPermissions
    {
        [EnumMember(Value = "ON_OFF")] OnOff,
        [EnumMember(Value = "ON")] On,
        [EnumMember(Value = "ON_BACKGROUND")] OnBackground,
        [EnumMember(Value = "ON_OFF_BACKGROUND")] OnOffBackground,
        [EnumMember(Value = "FORCE_BACKGROUND")] ForceBackground
    }

    public enum DistanceUnitTypes
    {
        /// <summary>
        /// Explicit numbers pin the stored values: Metric stays 0 and Imperial 1 even if the
        /// members are reordered.
        /// </summary>
        Metric = 0,
        Imperial = 1,
    }

    public enum GpsFormatType
    {
        [EnumMember(Value = "WGS_84")] Wgs84,
        [EnumMember(Value = "DEG_MIN_SEC")] DegMinSec,
        [EnumMember(Value = "GPS")] Gps,
    }

    public enum Quality
    {
        /// <summary>
        /// No explicit numbers or EnumMember tags, so numeric values follow declaration order (High
        /// 0, Medium 1, Low 2) and shift if members are reordered.
        /// </summary>
        High,
        Medium,
        Low
    }

    public enum RatfRetentionPolicies
    {
        [EnumMember(Value = "NONE")] None,
        [EnumMember(Value = "TIME_WINDOW")] TimeWindow,
        [EnumMember(Value = "CHECKOUT")] Checkout
    }

    public enum Resolution
    {
        P1080,
        P720,
        P480
    }

    public enum TemperatureUnitTypes
    {
        Celsius = 0,
        Fahrenheit = 1,
    }
}
