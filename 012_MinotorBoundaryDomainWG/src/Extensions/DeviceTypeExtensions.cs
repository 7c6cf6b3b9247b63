namespace Minotor.Boundary.Domain.WG.Extensions;

/// <summary>
/// Provides extension methods for <see cref="DeviceType" />
/// </summary>
public static class DeviceTypeExtensions
{
    /// <summary>
    /// Checks if the device is the vehicle type
    /// </summary>
    /// <param name="type">The device type being inspected</param>
    /// <returns>true if device type is FourK360, M200 or M500; otherwise false</returns>
    public static bool IsVehicle(this DeviceType type)
    {
        // VG700 and MJAY are supported but are not vehicle types.
        return type is DeviceType.FourK360 or DeviceType.M200 or DeviceType.M500;
    }

    /// <summary>
    /// Checks if the device is currently a supported device type
    /// </summary>
    /// <param name="type">The device type being inspected</param>
    /// <param name="mapV300ToV700">Indicates if v300 is mapped to v700 when checking for support</param>
    /// <returns>true if device type is supported; otherwise false</returns>
    public static bool IsSupported(this DeviceType type, bool mapV300ToV700)
    {
        var isSupported = type switch
        {
            DeviceType.FourK360 or DeviceType.VG700 or DeviceType.M200 or DeviceType.MJAY or DeviceType.M500 => true,
            _ => false
        };

        // G2Wear counts only with the mapping flag: IsSupported(G2Wear, false) is false, and
        // IsSupported(G2Wear, true) is true.
        return isSupported || (mapV300ToV700 && type == DeviceType.G2Wear);
    }
}
