/*
 * Immutable base for device components such as cameras and microphones. It holds a name, a power
 * state, and the recording and live-streaming states passed to the constructor.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DeviceHardwareComponent
    {
        public DeviceHardwareComponent(
            string name,
            bool isOn,
            DeviceRecording recording,
            DeviceLiveStreaming liveStreaming)
        {
            Name = name;
            IsOn = isOn;
            Recording = recording;
            LiveStreaming = liveStreaming;
        }

        public string Name { get; }

        public bool IsOn { get; }

        public DeviceRecording Recording { get; }

        public DeviceLiveStreaming LiveStreaming { get; }
    }
}
