/*
 * Device records, fetched by numeric id or by Did string, plus the generic entity operations.
 */
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.Data.Repositories;

public interface IDeviceRepository : IEntityRepository<DeviceRecord>
{
    Task<DeviceRecord> GetDeviceAsync(long deviceId);

    Task<DeviceRecord> GetDeviceAsync(string did);
}
