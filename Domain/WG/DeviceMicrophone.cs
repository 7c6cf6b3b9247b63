/*
 * Microphone hardware component that adds an IsMuted flag to the base state.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DeviceMicrophone : DeviceHardwareComponent
    {
        /// <summary>
        /// isMuted sits between isOn and recording in the argument order.
        /// </summary>
        public DeviceMicrophone(
            string name,
            bool isOn,
            bool isMuted,
            DeviceRecording recording,
            DeviceLiveStreaming liveStreaming)
            : base(name, isOn, recording, liveStreaming)
        {
            IsMuted = isMuted;
        }

        public bool IsMuted { get; }
    }
}
