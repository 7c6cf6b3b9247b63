/*
 * Classifies audit device types; only M500 and M500E count as vehicles.
 */
namespace Minotor.Boundary.Data.Models;

public static class AuditDeviceTypeExtensions
{
    public static bool IsVehicle(this AuditDeviceType deviceType) => deviceType is AuditDeviceType.M500 or AuditDeviceType.M500E;
}
