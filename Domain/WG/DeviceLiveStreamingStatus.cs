/*
 * Records whether streaming is possible and whether it is active at a given time. ErrorReason
 * stays null unless it is set afterwards.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DeviceLiveStreamingStatus
    {
        public DeviceLiveStreamingStatus(bool isCapable, bool isActive, DateTime time)
        {
            IsCapable = isCapable;
            IsActive = isActive;
            Time = time;
        }

        public bool IsCapable { get; }
        public bool IsActive { get; }

        public DateTime Time { get; }

        public string? ErrorReason { get; set; }
    }
}
