/*
 * Wraps one recording status that is fixed at construction.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DeviceRecording
    {
        public DeviceRecording(DeviceRecordingStatus status)
        {
            Status = status;
        }

        public DeviceRecordingStatus Status { get; }
    }
}
