/*
 * Contract for fetching a device's config, or only its revision string, by string or numeric id,
 * with passwords in the given version.
 */
using System.Threading.Tasks;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.DeviceConfig
{
    public interface IDeviceConfigProvider
    {
        Task<string> GetDeviceConfigRevisionAsync(string did, PasswordVersion passwordVersion);
        Task<DeviceConfig> GetDeviceConfigAsync(string did, PasswordVersion passwordVersion);
        Task<DeviceConfig> GetDeviceConfigAsync(long deviceId, PasswordVersion passwordVersion);
    }
}
