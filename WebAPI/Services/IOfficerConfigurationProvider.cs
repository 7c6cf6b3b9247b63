/*
 * Gets officer details for an agency, a device configuration, a device subtype and a password
 * version, returned as an array of API models.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Domain;
using Minotor.Boundary.WebAPI.Models.EMAPI.Configuration;

namespace Minotor.Boundary.WebAPI.Services
{
    public interface IOfficerConfigurationProvider
    {
        Task<OfficerDetailsModel[]> GetOfficersDetailsAsync(
            Guid agencyId,
            Guid deviceConfigurationId,
            string deviceSubType,
            PasswordVersion passwordVersion);
    }
}
