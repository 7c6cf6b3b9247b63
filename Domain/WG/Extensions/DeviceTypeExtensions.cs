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
    /// <returns>true if device type is m500, m500WP or m500e; otherwise false</returns>
    public static bool IsVehicle(this DeviceType type)
    {
        // v700 and svx are supported but are not vehicle types.
        return type is DeviceType.m500 or DeviceType.m500WP or DeviceType.m500e;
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
            DeviceType.m500 or DeviceType.m500WP or DeviceType.m500e or DeviceType.v700 or DeviceType.svx => true,
            _ => false
        };

        // v300 counts only with the mapping flag: IsSupported(v300, false) is false, and
        // IsSupported(v300, true) is true.
        return isSupported || (mapV300ToV700 && type == DeviceType.v300);
    }
}
