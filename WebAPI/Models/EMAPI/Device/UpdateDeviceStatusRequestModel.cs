/*
 * Device status with charge and storage figures; EventsSizeOnDisk is a long, so sizes past the int
 * range fit, and the reply returns the system time as a string.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class UpdateDeviceStatusRequestModel
{
    public bool FullyCharged { get; set; }

    public int BatteryPercentage { get; set; }

    public int CapacityPercentage { get; set; }

    public int EventsOnDisk { get; set; }

    public long EventsSizeOnDisk { get; set; }
}

public class UpdateDeviceStatusResponseModel
{
    public string SystemTime { get; set; } = null!;
}
