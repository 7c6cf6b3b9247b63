/*
 * Camera hardware component that adds no members and forwards every argument to
 * DeviceHardwareComponent.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DeviceCamera : DeviceHardwareComponent
    {
        public DeviceCamera(string name,
            bool isOn,
            DeviceRecording recording,
            DeviceLiveStreaming liveStreaming)
            : base(name, isOn, recording, liveStreaming)
        {
        }
    }
}
