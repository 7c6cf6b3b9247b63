/*
 * Contract that stores preference data for an officer, scoped by device type and subtype.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Services.WG
{
    public interface IOfficerService
    {
        Task UpdatePreferencesAsync(Guid officerId, DeviceType deviceType, string deviceSubType, string data);
    }
}
