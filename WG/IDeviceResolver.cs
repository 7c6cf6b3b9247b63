using System;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Resolves device identifiers from the active device sessions; null when no session matches
    /// </summary>
    public interface IDeviceResolver
    {
        string? GetSerialNumberByDeviceId(Guid deviceId);

        string? GetDidByDeviceId(Guid deviceId);

        string? GetDidBySerialNumber(string serialNumber);

        string? GetDidByDeviceConfigurationId(Guid deviceConfigurationId);
    }
}
