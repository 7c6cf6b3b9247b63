namespace Minotor.Boundary.Services.M500;

/// <summary>
/// Status values reported by a device; DeviceService.UpdateDeviceStatusAsync only logs and does not store
/// them.
/// </summary>
public class DeviceStatus
{
    public bool FullyCharged { get; set; }
    public int BatteryPercentage { get; set; }
    public int CapacityPercentage { get; set; }
    public int EventsOnDisk { get; set; }
    public long EventsSizeOnDisk { get; set; }
}
