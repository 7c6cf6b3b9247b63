/*
 * Converts device status domain objects into agent models by passing each Convert overload
 * straight to the injected AutoMapper IMapper. Each result therefore depends on the mapping
 * configuration registered with that mapper. The class keeps no state other than the mapper.
 */
using AutoMapper;
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Agent.Mutators
{
    public class DeviceStatusMutator : IDeviceStatusMutator
    {
        private readonly IMapper _mapper;

        public DeviceStatusMutator(IMapper mapper) =>
            _mapper = mapper;

        /// <summary>
        /// A single mapping yields both the agent device type and the hardware version as a named
        /// tuple.
        /// </summary>
        public (AgentDeviceType DeviceType, string HardwareVersion) Convert(DeviceType source) =>
            _mapper.Map<(AgentDeviceType DeviceType, string HardwareVersion)>(source);

        public ExternalAgentGeoFixModel Convert(DeviceGeoLocation source) =>
            _mapper.Map<ExternalAgentGeoFixModel>(source);

        public DeviceRecordingState Convert(DeviceRecordingStatus source) =>
            _mapper.Map<DeviceRecordingState>(source);
        
        public DeviceStreamState Convert(DeviceLiveStreamingStatus source) =>
            _mapper.Map<DeviceStreamState>(source);

        /// <summary>
        /// DeviceAssignmentInfo gets its values only through its constructor, so this mapping has
        /// to supply them that way; any AssignmentInfoBase subtype is accepted.
        /// </summary>
        public DeviceAssignmentInfo Convert<T>(T source) where T : AssignmentInfoBase =>
            _mapper.Map<DeviceAssignmentInfo>(source);

        public DeviceCapability Convert(SessionCapability source) =>
            _mapper.Map<DeviceCapability>(source);

        /// <summary>
        /// Roaming mode and profiles are passed together as one tuple, so one mapping can combine
        /// them into a single model.
        /// </summary>
        public RoamingInfoModel Convert((DeviceRoamingMode roamingMode, RoamingProfiles roamingProfiles) input) =>
            _mapper.Map<RoamingInfoModel>(input);

        public ExternalAgentDeviceCameraModel Convert(DeviceCamera camera) =>
            _mapper.Map<ExternalAgentDeviceCameraModel>(camera);

        public ExternalAgentDeviceMicrophoneModel Convert(DeviceMicrophone microphone) =>
            _mapper.Map<ExternalAgentDeviceMicrophoneModel>(microphone);
    }
}
