/*
 * Contract that returns the officer details for one device configuration within an agency,
 * filtered by a device subtype string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Services.WG
{
    public interface IConfigurationService
    {
        Task<IList<OfficerDetails>> GetOfficerDetailsAsync(Guid agencyId, Guid deviceConfigurationId, string deviceSubType);
    }
}
