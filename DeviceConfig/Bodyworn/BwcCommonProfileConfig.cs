using Minotor.Boundary.DeviceConfig.Enums;

namespace Minotor.Boundary.DeviceConfig.Bodyworn
{
    /// <summary>
    /// Any device profile settings that are common to all body-worn-camera-like devices, not applicable to another setting (e.g SVX vs WG)
    /// </summary>
    public class BwcCommonProfileConfig : DeviceProfileWGConfig
    {
        /// <summary>
        /// Selects which recorded events are uploaded.
        /// </summary>
        public enum DeviceProfileWGUploadEventType
        {
            Critical,
            All
        }

        /// <summary>
        /// Selects whether events upload automatically, on request, or not at all.
        /// </summary>
        public enum DeviceProfileWGUploadEventMode
        {
            Auto,
            Manual,
            None
        }

        /// <summary>
        /// Enables or disables security for the device. This does not apply to devices using the Mobile security.
        /// </summary>
        public bool SCSecurityEnabled { get; set; }

        /// <summary>
        /// Specifies the password required to enable/disable security on the device. This does not apply to devices using the Mobile security.
        /// </summary>
        public string? SCAdminPassword { get; set; }

        /// <summary>
        /// Specifies the V2 format of the password required to enable/disable security on the device. This does not apply to devices using the Mobile security.
        /// </summary>
        public string? SCAdminPasswordV2 { get; set; }

        /// <summary>
        /// Enables or disables security using the Mobile App for the device.
        /// </summary>
        public bool SCMobileSecurityEnabled { get; set; }

        /// <summary>
        /// Specifies the password required to enable/disable security on the device when using Mobile security.
        /// </summary>
        public string? SCMobileAdminPassword { get; set; }

        /// <summary>
        /// Specifies the V2 format of the password required to enable/disable security on the device when using Mobile security.
        /// </summary>
        public string? SCMobileAdminPasswordV2 { get; set; }

        /// <summary>
        /// Indicates whether the device starts recording when media download mode is enabled.
        /// </summary>
        public bool CameraStartConfirmation { get; set; }

        /// <summary>
        /// Defines the duration (in seconds) that the device control button needs to be pressed to stop recording.
        /// </summary>
        public int CameraStopButtonHoldSecs { get; set; }

        /// <summary>
        /// Defines the duration (in seconds) that the device control button needs to be pressed to start recording.
        /// </summary>
        public int CameraStartButtonHoldSecs { get; set; }

        /// <summary>
        /// Indicates whether the GPS is disabled regardless of other settings. Affects overlay info and metadata.
        /// </summary>
        public bool GpsForceOff { get; set; }

        /// <summary>
        /// Specifies the recording mode of the primary microphone on the device.
        /// </summary>
        public MicRecording PrimaryMicMode { get; set; }

        /// <summary>
        /// Indicates whether continuous mute for the video mic is allowed during operation.
        /// </summary>
        public bool AllowPrimaryMicContinuousMute { get; set; }

        /// <summary>
        /// Indicates whether to allow momentary mute for the video mic during operation.
        /// </summary>
        public bool AllowPrimaryMicMute { get; set; }

        /// <summary>
        /// Sets the maximum duration (in seconds) that a continuous mute on the video mic can last.
        /// </summary>
        public int MaxMicContinuousMute { get; set; }

        /// <summary>
        /// Sets the duration (in seconds) of the alert message before the camera changes the recording mode back to continuous audio.
        /// </summary>
        public int MutePeriodicAlert { get; set; }

        /// <summary>
        /// Enables or disables the ability to use bookmarks.
        /// </summary>
        public bool AllowBookmarks { get; set; }

        /// <summary>
        /// Indicates whether snapshots are allowed on the device.
        /// </summary>
        public bool AllowSnapshots { get; set; }

        /// <summary>
        /// Enables or disables HDR for the video camera.
        /// </summary>
        public bool EnableHdr { get; set; }

        /// <summary>
        /// Enables or disables location reporting over the Wi-Fi radio.
        /// </summary>
        public bool WifiEnableLocationReporting { get; set; }

        /// <summary>
        /// Enables live streaming for the device over Wi-Fi.
        /// </summary>
        public bool WifiEnableStreaming { get; set; }

        /// <summary>
        /// Indicates whether events uploading is enabled over Wi-Fi.
        /// </summary>
        public DeviceProfileWGUploadEventMode WifiEnableUploadMode { get; set; }

        /// <summary>
        /// Specifies the types of events to be uploaded (Critical: critical videos only, All: all videos).
        /// </summary>
        public DeviceProfileWGUploadEventType WifiUploadEventType { get; set; }

        /// <summary>
        /// Enables or disables SmartControl for the device.
        /// </summary>
        public bool SmartControlEnabled { get; set; }

        /// <summary>
        /// Indicates whether APX Radio integration is enabled.
        /// </summary>
        public bool APXRadioIntegration { get; set; }
    }
}
