/*
 * Record gathering one device's identity, status, hardware, firmware, location, battery and media
 * state, with separate camera and microphone lists. All members are public mutable fields, and the
 * compiler-generated record equality compares every one of them.
 */
using System.Collections.Generic;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentDeviceModel
    {
        public string Did;

        public AgentDeviceType? Type;

        public string ShortId;

        public ExternalAgentDeviceStatus? Status;

        public ErrorModel Error;

        public ExternalAgentDeviceLocationModel Location;

        public PssHardwareModel Hardware;

        public PssFirmwareModel Firmware;

        public ExternalAgentGeoFixModel GeoLocation;

        public ExternalAgentDeviceMetadataModel Metadata;

        /// <summary>
        /// The nullable enum states let a missing value differ from the enum's default member.
        /// </summary>
        public DeviceRecordingState? Recording;

        public DeviceStreamState? WsStream;

        public DeviceStreamState? WebRtcStream;

        public BatteryStatus BatteryStatus;

        public PushUploadStatusModel? PushUploadStatus;

        public RoamingInfoModel RoamingInfo;

        /// <summary>
        /// The array and both lists compare by reference in record equality, so two records holding
        /// equal contents in separate collections are unequal.
        /// </summary>
        public DeviceCapability[] DeviceCapabilities;

        public IList<ExternalAgentDeviceCameraModel> Cameras;

        public IList<ExternalAgentDeviceMicrophoneModel> Mics;
    }
}
