/*
 * Contract that derives a revision string from a device config.
 */
using System.Security.Cryptography;
using Minotor.Boundary.Utils;

namespace Minotor.Boundary.DeviceConfig
{
    public interface IDeviceConfigRevisionGenerator
    {
        string Generate(DeviceConfig deviceConfig);
    }
}
