namespace Minotor.Boundary.DeviceConfig.Bodyworn.V700
{
    /// <summary>
    /// V700 profile adding group control, manual stop and LTE settings on top of the common
    /// body-worn options.
    /// </summary>
    public class DeviceProfileV700Config : BwcCommonProfileConfig
    {
        /// <summary>
        /// Authentication used with a custom LTE APN; None sends no credentials.
        /// </summary>
        public enum DeviceProfileLteAuthType
        {
            None,
            CHAP,
            PAP
        }

        /// <summary>
        /// Enables the group start feature, which allows a camera to start all group members.
        /// </summary>
        public bool GroupMemberStart { get; set; }

        /// <summary>
        /// Enables the group stop feature, which allows a camera to stop all group members.
        /// </summary>
        public bool GroupMemberStop { get; set; }

        /// <summary>
        /// Enables manual stopping of video recording on the device by a user.
        /// </summary>
        public bool AllowManualStop { get; set; }

        /// <summary>
        /// Allows LTE data connections while roaming.
        /// </summary>
        public bool LteEnableRoaming { get; set; }

        /// <summary>
        /// Enables location reporting when the device is connected to a cellular network.
        /// </summary>
        public bool LteEnableLocationReporting { get; set; }

        /// <summary>
        /// Enables live video, audio, and sensor data streaming over LTE during recording.
        /// </summary>
        public bool LteEnableStreaming { get; set; }

        /// <summary>
        /// Sets the upload mode for video, photo, audio, and sensor files over LTE.
        /// </summary>
        public DeviceProfileWGUploadEventMode LteEnableUploadMode { get; set; }

        /// <summary>
        /// Specifies the type of events to be uploaded - all events or only the events marked as criticals.
        /// </summary>
        public DeviceProfileWGUploadEventType LteUploadEventType { get; set; }

        /// <summary>
        /// Enables the use of a custom network configuration (APN, Authentication type, Username, Password))
        /// </summary>
        public bool UseCustomLteApnConfig { get; set; }

        /// <summary>
        /// Custom APN configuration if UseCustomLteApnConfig is enabled.
        /// </summary>
        public string? CustomLteApn { get; set; }

        /// <summary>
        /// Specifies the authentication type used for connecting with a custom APN.
        /// </summary>
        public DeviceProfileLteAuthType CustomLteAuthType { get; set; }

        /// <summary>
        /// Specifies the username for the cellular connection when UseCustomApnConfig is enabled.
        /// </summary>
        public string? CustomLteUsername { get; set; }

        /// <summary>
        /// Specifies the password for the cellular connection when UseCustomApnConfig is enabled.
        /// </summary>
        public string? CustomLtePassword { get; set; }

        /// <summary>
        /// Indicates whether sensor data recording is enabled.
        /// </summary>
        public bool SensorsEnabled { get; set; }
    }
}
