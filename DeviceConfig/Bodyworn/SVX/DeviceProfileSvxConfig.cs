using Minotor.Boundary.DeviceConfig.Enums;
namespace Minotor.Boundary.DeviceConfig.Bodyworn.SVX
{
    /// <summary>
    /// Device profile settings specific to SvX devices
    /// </summary>
    public class DeviceProfileSvxConfig : BwcCommonProfileConfig
    {
        /// <summary>
        /// Selects whether the device serves as camera, radio speaker microphone or both.
        /// </summary>
        public enum DeviceProfileSvxWorkingMode
        {
            APX_VIDEO_RSP,
            BODY_CAMERA_ONLY,
            APX_RSP_ONLY
        }

        public enum DeviceProfileSvxLedBrightness
        {
            HIGH,
            MEDIUM,
            LOW
        }

        public enum DeviceProfileSvxSoundAlertNotification
        {
            VOICE,
            TONES,
            NONE
        }

        /// <summary>
        /// Identifies each physical programmable button, one entry per button in
        /// ProgrammableButtonsList.
        /// </summary>
        public enum ProgrammableButtonName
        {
            E_BUTTON,
            ONE_DOT_BUTTON,
            TWO_DOTS_BUTTON,
            THREE_DOTS_BUTTON
        }

        /// <summary>
        /// OperationMode on a button is nullable, so a button may carry no mode.
        /// </summary>
        public enum ProgrammableButtonOperationMode
        {
            RADIO_USE_ONLY,
            MOMENTARY_MUTE,
            VIDEO_RECORDING
        }

        /// <summary>
        /// Function values shared by short and long presses.
        /// </summary>
        public enum ProgrammableButtonFunction
        {
            NONE,
            MUTE,
            COVERT,
            RECORDING,
            PRIVACY
        }

        /// <summary>
        /// Specifies the working mode of the SVX device
        /// </summary>
        public DeviceProfileSvxWorkingMode WorkingMode { get; set; }

        /// <summary>
        /// Configuration for programmable buttons.
        /// </summary>
        public Buttons ProgrammableButtonsConfiguration { get; set; }
	        
        /// <summary>
        /// Enables PAR (Personal Activation Recording) and specifies its state.
        /// </summary>
        public bool ParEnabled { get; init; }

        /// <summary>
        /// Specifies the timeout in milliseconds for the PAR beacon signal.
        /// </summary>
        public int ParBeaconTimeoutMs { get; init; }

        /// <summary>
        /// Sets the RSSI sensitivity range for PAR detection.
        /// </summary>
        public int ParSensitivityRangeRssi { get; init; }

        /// <summary>
        /// Specifies the delay in milliseconds before PAR activates after undocking.
        /// </summary>
        public int ParUndockDelayMs { get; init; }

        /// <summary>
        /// Forwards the device profile to the radio.
        /// </summary>
        public bool ForwardToRadio { get; set; }

        /// <summary>
        /// Configures the option for "Allow covert mode when using front speaker" except during alert events.
        /// </summary>
        public bool OtherAllowCovertModeWithFrontSpeakerAudio { get; set; }

        /// <summary>
        /// Sets the LED brightness level of the device. Options: HIGH, MEDIUM, LOW.
        /// </summary>
        public DeviceProfileSvxLedBrightness LedBrightness { get; set; }

        /// <summary>
        /// Configures the option for the radio app to automatically reduce LED brightness.
        /// </summary>
        public bool AutoReduceBrightness { get; set; }

        /// <summary>
        /// Enables momentary mute for the Body Camera microphone.
        /// </summary>
        public bool DeviceAllowMomentaryMute { get; set; }

        /// <summary>
        /// Enables control of momentary mutes from the Primary controller.
        /// </summary>
        public bool DevicePriCtrlAllowMomentaryMute { get; set; }

        /// <summary>
        /// Enables control of continuous mutes from the Primary controller.
        /// </summary>
        public bool DevicePriCtrlAllowContinuousMute { get; set; }

        /// <summary>
        /// Enables privacy mode control from the Primary controller.
        /// </summary>
        public bool DevicePriCtrlAllowPrivacyMode { get; set; }

        /// <summary>
        /// Specifies the maximum duration (in seconds) for a recording during privacy mode.
        /// </summary>
        public int RecPrivacyModeDurationLimit { get; set; }

        /// <summary>
        /// Specifies the timeout (in seconds) before an alert is sent while in privacy mode.
        /// </summary>
        public int RecAlertWhenPrivacyModeInUse { get; set; }

        /// <summary>
        /// Configures if the patting and flashing are enabled for alerts.
        /// </summary>
        public bool EnableLedForAlert { get; set; }

        /// <summary>
        /// Configures if the patting and flashing are enabled for video recording.
        /// </summary>
        public bool EnableRecordingLed { get; set; }

        /// <summary>
        /// Configures the recording LED blink.
        /// </summary>
        public bool EnableLedIndicatorDeviceActive { get; set; }
     
        /// <summary>
        /// Configures if the vibration is enabled for alert notifications.
        /// </summary>
        public bool EnableVibrate { get; set; }

        /// <summary>
        /// Configures if the front LED unit should blink when recording or not.
        /// </summary>
        public bool DisableFrontLedIndicatorRecordingStatus { get; set; }

        /// <summary>
        /// Configures the device sound alert notification mode.
        /// </summary>
        public DeviceProfileSvxSoundAlertNotification SoundForAlertNotifications { get; set; }

        /// <summary>
        /// Configures it's a mismatch battery device
        /// </summary>
        public bool BatteryMismatch { get; set; }

        /// <summary>
        /// Configures if the device should be set to charge-only mode on boot when wirelessly charging
        /// This applies when the device is powered off and is placed onto a Kodiak, and allows the assets to be recharged without being accidentally turned on.
        /// </summary>
        public bool AutoBootToChargeOnlyModeEnabled { get; set; }

        /// <summary>
        /// Represents the configuration for programmable buttons on an SVX device.
        /// </summary>
        public class ProgrammableButtons
        {
            /// <summary>
            /// Gets or sets the name of the button.
            /// </summary>
            public ProgrammableButtonName Name { get; set; }

            /// <summary>
            /// Gets or sets the operation mode of the button.
            /// </summary>
            public ProgrammableButtonOperationMode? OperationMode { get; set; }

            /// <summary>
            /// Gets or sets the function associated with a short press of the button.
            /// </summary>
            public ProgrammableButtonFunction ShortPressFunction { get; set; }

            /// <summary>
            /// Gets or sets the function associated with a long press of the button.
            /// </summary>
            public ProgrammableButtonFunction LongPressFunction { get; set; }
        }

        /// <summary>
        /// Represents the configuration for all programmable buttons on an SVX device.
        /// </summary>
        public class Buttons
        {
            /// <summary>
            /// Gets or sets the list of programmable button configurations.
            /// </summary>
            public ProgrammableButtons[] ProgrammableButtonsList { get; set; }

            /// <summary>
            /// Gets or sets the duration required for a long press action.
            /// </summary>
            public double LongPressDuration { get; set; }
        }
    }
}
