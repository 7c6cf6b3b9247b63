/*
 * Creates a PAR identity token record for a device record, asynchronously.
 */
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.Services;

public interface IDeviceParIdentityFactory
{
    Task<DeviceParIdentityRecord> CreateParIdentityTokenAsync(DeviceRecord device);
}
