/*
 * Device repository over the context's Devices set, where both lookups load the same graph of
 * related records through GetIncludes.
 */
using System.Linq;
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

namespace Minotor.Boundary.Data.Repositories;

public class DeviceRepository : EntityRepository<DeviceRecord>, IDeviceRepository
{
    public DeviceRepository(PssDbContext context) : base(context, context.Devices)
    {
    }

    public Task<DeviceRecord> GetDeviceAsync(long deviceId)
    {
        // Lookup by numeric Id uses SingleOrDefault: null if nothing matches.
        return GetAsync(deviceId, configureIncludes: GetIncludes);
    }

    public Task<DeviceRecord> GetDeviceAsync(string did)
    {
        // Lookup by LongId uses FirstOrDefault, so duplicate LongIds yield one of them without an
        // error.
        return FindAsync(x => x.LongId == did, configureIncludes: GetIncludes);
    }

    private static IIncludableQueryable<DeviceRecord, object> GetIncludes(IQueryable<DeviceRecord> records)
    {            
        // ThenInclude applies to AssignedOperator, loading that operator's OfficerPreferences. The
        // other navigations are loaded one level deep.
        return records
            .Include(x => x.DeviceProfile)
            .Include(x => x.VehicleNetworkProfile)
            .Include(x => x.WifiProfile)
            .Include(x => x.FirmwareAutoUpgradeTarget)
            .Include(x => x.DefaultOwner)
            .Include(x => x.AssignedOperator)
            .ThenInclude(x => x.OfficerPreferences);
    }
}
