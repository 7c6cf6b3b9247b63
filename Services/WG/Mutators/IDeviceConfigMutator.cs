/*
 * Contract that builds a WG device configuration from a DeviceConfig object for the given password
 * version.
 */
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG.Configuration;

namespace Minotor.Boundary.Services.WG.Mutators
{
    public interface IDeviceConfigMutator
    {
        WGDeviceConfiguration Convert(DeviceConfig.DeviceConfig source, PasswordVersion passwordVersion);
    }
}
