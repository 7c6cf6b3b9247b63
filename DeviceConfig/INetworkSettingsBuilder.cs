/*
 * Contract for building a device's network settings from its record and a profile config;
 * contravariant in the config type.
 */
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.DeviceConfig
{
    public interface INetworkSettingsBuilder<in T>
        where T : DeviceProfileWGConfig
    {
        Task<NetworkSettings> BuildAsync(
            DeviceRecord deviceRecord,
            T deviceProfileConfig);
    }
}
