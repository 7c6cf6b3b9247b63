/*
 * Mutable room, station, slot and type placement for a device.
 */
namespace Minotor.Boundary.Domain.M500;

public class DeviceLocation
{
    public string Room { get; set; }
    public string Station { get; set; }
    public int Slot { get; set; }
    public string Type { get; set; }
}
