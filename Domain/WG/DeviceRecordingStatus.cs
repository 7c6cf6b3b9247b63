/*
 * Records whether recording is active at a given time; Reason stays null unless it is set
 * afterwards.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DeviceRecordingStatus
    {
        public DeviceRecordingStatus(bool isActive, DateTime time)
        {
            IsActive = isActive;
            Time = time;
        }

        public bool IsActive { get; }
        public DateTime Time { get; }

        public string? Reason { get; set; }
    }
}
