/*
 * Contract for reading settings, the raw settings record and the agency id, and for producing a
 * hashed vehicle admin password for a password version.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.DeviceConfig
{
    public interface ISettingsProvider
    {
        Task<Settings> GetSettingsAsync();
        Task<SettingsRecord> GetSettingsRecordAsync();
        Task<Guid> GetAgencyIdAsync();
        string GetHashedVehicleAdminPassword(PasswordVersion passwordVersion, string deviceSecurityAdminPasswordHashed);
    }
}
