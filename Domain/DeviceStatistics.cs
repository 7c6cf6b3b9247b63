/*
 * Mutable holder for a device's battery level and cellular signal strength.
 */
namespace Minotor.Boundary.Domain
{
    public class DeviceStatistics
    {
        public int BatteryLevel { get; set; }

        public int CellularSignalStrength { get; set; }
    }
}
