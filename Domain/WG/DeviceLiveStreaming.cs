/*
 * Wraps one live-streaming status that is fixed at construction.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DeviceLiveStreaming
    {
        public DeviceLiveStreaming(DeviceLiveStreamingStatus status)
        {
            Status = status;
        }

        public DeviceLiveStreamingStatus Status { get; }
    }
}
