/*
 * Status values a device reports. DeviceService passes on the charge, battery and event figures.
 */
namespace Minotor.Boundary.Services.WG;

public class DeviceStatus
{
    public bool FullyCharged { get; set; }
    public int BatteryPercentage { get; set; }
    public int CapacityPercentage { get; set; }
    public int EventsOnDisk { get; set; }
    public long EventsSizeOnDisk { get; set; }
}
