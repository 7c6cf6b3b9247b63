/*
 * Maps domain device state onto agent models through Convert overloads chosen by argument type.
 * The device type yields both an agent device type and a hardware version string; every
 * AssignmentInfoBase subtype shares one generic overload; roaming takes a mode and its profiles
 * together as one tuple.
 */
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Agent.Mutators
{
    public interface IDeviceStatusMutator
    {
        (AgentDeviceType DeviceType, string HardwareVersion) Convert(DeviceType source);

        ExternalAgentGeoFixModel Convert(DeviceGeoLocation source);

        DeviceRecordingState Convert(DeviceRecordingStatus source);

        DeviceStreamState Convert(DeviceLiveStreamingStatus source);

        DeviceAssignmentInfo Convert<T>(T source) where T : AssignmentInfoBase;

        DeviceCapability Convert(SessionCapability source);

        RoamingInfoModel Convert((DeviceRoamingMode roamingMode, RoamingProfiles roamingProfiles) input);

        ExternalAgentDeviceCameraModel Convert(DeviceCamera camera);

        ExternalAgentDeviceMicrophoneModel Convert(DeviceMicrophone microphone);
    }
}
