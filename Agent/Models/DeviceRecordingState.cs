/*
 * Whether a device is recording or stopped; recording is the zero value.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum DeviceRecordingState
    {
        recording,
        stopped
    }
}
