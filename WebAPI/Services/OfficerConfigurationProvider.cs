/*
 * Supplies officer configuration for a device. It logs the request, asks the configuration service
 * for officer details by agency, device configuration and device subtype, and turns each result
 * into an OfficerDetailsModel through the configuration message mutator.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.WebAPI.Mutators;
using Minotor.Boundary.WebAPI.Models.EMAPI.Configuration;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Services
{
    public class OfficerConfigurationProvider : IOfficerConfigurationProvider
    {
        private readonly IDeviceLogger<OfficerConfigurationProvider> _logger;
        private readonly IConfigurationService _configurationService;
        private readonly IConfigurationMessageMutator _messageMutator;

        public OfficerConfigurationProvider(
            IDeviceLogger<OfficerConfigurationProvider> logger,
            IConfigurationService configurationService,
            IConfigurationMessageMutator messageMutator)
        {
            _logger = logger;
            _configurationService = configurationService;
            _messageMutator = messageMutator;
        }

        /// <summary>
        /// The service call is awaited before the projection, so Select and ToArray run over the
        /// finished collection. The array keeps the service's order and holds one model per
        /// returned detail, so it is empty when the service returns none.
        /// </summary>
        public async Task<OfficerDetailsModel[]> GetOfficersDetailsAsync(
            Guid agencyId,
            Guid deviceConfigurationId,
            string deviceSubType,
            PasswordVersion passwordVersion)
        {
            _logger.LogDebug(
                "Received Officers Configuration request for deviceConfigurationId = {DeviceConfigurationId}, deviceSubType = {DeviceSubType}, passwordVersion = {PasswordVersion}",
                deviceConfigurationId,
                deviceSubType,
                passwordVersion);

            return (await _configurationService.GetOfficerDetailsAsync(
                agencyId,
                deviceConfigurationId,
                deviceSubType))
                .Select(x => _messageMutator.Convert(x))
                .ToArray();
        }
    }
}
