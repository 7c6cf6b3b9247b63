/*
 * Status report sent by a device: whether it is fully charged, battery and capacity percentages,
 * and the count and total size of events on disk. The size is a long so it can exceed the int
 * range.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.Device
{
    public class UpdateDeviceStatusRequestModel
    {
        public bool FullyCharged { get; set; }

        public int BatteryPercentage { get; set; }

        public int CapacityPercentage { get; set; }

        public int EventsOnDisk { get; set; }

        public long EventsSizeOnDisk { get; set; }
    }
}
