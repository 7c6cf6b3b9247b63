/*
 * Settings for an M500 vehicle profile on top of VehicleDeviceProfileBase. They cover on-screen
 * text toggles, screen and USB options, and camera quality rules. They also hold five wired camera
 * slots and two IP camera slots. Five microphone slots complete it.
 */
namespace Minotor.Boundary.DeviceConfig.Vehicles.M500
{
    public class DeviceProfileM500Config : VehicleDeviceProfileBase
    {
        /// <summary>
        /// The Text* flags form one group, one toggle per overlay item; all start false.
        /// </summary>
        public bool TextDiskUsage { get; set; }

        public bool TextSirenStatus { get; set; }

        public bool TextUsbUsage { get; set; }

        public bool TextRadarSpeeds { get; set; }

        public bool TextPatrolCarSpeed { get; set; }

        public bool TextGpsCoords { get; set; }

        public bool TextDateTime { get; set; }

        public bool TextBrakesStatus { get; set; }

        public bool TextOfficerName { get; set; }

        public bool TextWirelessMicStatus { get; set; }

        public bool TextCrashDetection { get; set; }

        public bool TextVehicleId { get; set; }

        public bool TextWirelessSignal { get; set; }

        public bool TextWirelessTransferStatus { get; set; }

        public bool TextEmergencyLightsStatus { get; set; }

        public bool TextAux1Status { get; set; }

        public bool TextAux2Status { get; set; }

        public bool TextBodyWornCameraStatus { get; set; }

        public bool OtherBlankScreenOnMovement { get; set; }

        public bool OtherEnableUsbBluetoothAdapter { get; set; }

        public bool CameraUseCriticalRulesForQuality { get; set; }

        public bool CameraAllowHighQuality { get; set; }

        /// <summary>
        /// Front-wide, cabin, rear, left and right slots share the Camera type; null means the slot
        /// carries no settings.
        /// </summary>
        public DeviceProfileWGConfig.Camera CameraFrontWide { get; set; }

        public DeviceProfileWGConfig.Camera CameraCabin { get; set; }

        public DeviceProfileWGConfig.Camera CameraRear { get; set; }

        public DeviceProfileWGConfig.Camera CameraLeft { get; set; }

        public DeviceProfileWGConfig.Camera CameraRight { get; set; }

        /// <summary>
        /// The two IP slots use the separate IpCamera type, so their settings differ in shape from
        /// the wired slots.
        /// </summary>
        public DeviceProfileWGConfig.IpCamera CameraIp3 { get; set; }

        public DeviceProfileWGConfig.IpCamera CameraIp4 { get; set; }

        /// <summary>
        /// Starts at 24 unless an initializer or deserialization overwrites it; every other member
        /// starts at its type default.
        /// </summary>
        public int UsbReexportOlderThan { get; set; } = 24;

        /// <summary>
        /// Wired, cabin-camera and wireless microphones each get their own Mic slot.
        /// </summary>
        public Mic Wired1Mic { get; set; }

        public Mic Wired2Mic { get; set; }

        public Mic CabinCameraMic { get; set; }

        public Mic Wireless1Mic { get; set; }

        public Mic Wireless2Mic { get; set; }

        public bool AutoOnWirelessMic {  get; set; }

        public bool SmartControlEnabled { get; set; }
    }
}
