/*
 * Serves a GET endpoint that returns the officers of a device configuration as M500 officer models
 * inside a success envelope. The configuration Guid comes from the route and the device sub-type
 * from the query string. The controller logs the request, asks the configuration service for
 * officer details for the caller's AgencyId and the M500 device type, and maps each result through
 * the message mutator.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using Minotor.Boundary.Domain.M500;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.M500;
using System.Threading.Tasks;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WebAPI.Attributes;
using Minotor.Boundary.WebAPI.Models.M500;
using Minotor.Boundary.WebAPI.Models.M500.Configuration;
using Minotor.Boundary.WebAPI.Mutators;

namespace Minotor.Boundary.WebAPI.Controllers.M500
{
    /// <summary>
    /// The [controller] token resolves to "Configurations", so the action below is reached at
    /// api/Configurations/{deviceConfigurationId}/officers.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [M500Registered]
    public class ConfigurationsController : ControllerBase
    {
        private readonly IConfigurationService _configurationService;
        private readonly IConfigurationMessageMutator _messageMutator;
        private readonly IDeviceLogger<ConfigurationsController> _logger;


        public ConfigurationsController(IConfigurationService configurationService,
            IConfigurationMessageMutator messageMutator, IJsonSerializer jsonSerializer,
            IDeviceLogger<ConfigurationsController> logger)
            : base(jsonSerializer)
        {
            _configurationService = configurationService;
            _messageMutator = messageMutator;
            _logger = logger;
        }
        [HttpGet("{deviceConfigurationId}/officers")]
        public async Task<ResponseWithData<OfficerDetailsModel[]>> GetOfficersConfigurationAsync(
            [FromRoute] Guid deviceConfigurationId, [FromQuery] string deviceSubType = "default")
        {
            _logger.LogDebug(
                $"Received Officers Configuration request for {nameof(deviceConfigurationId)}: {deviceConfigurationId} and {nameof(deviceSubType)}: {deviceSubType}");

            // AgencyId comes from the base class, and the device type is fixed to M500 for every
            // call from this controller.
            var officers = await _configurationService.GetOfficerDetailsAsync(AgencyId, deviceConfigurationId, DeviceType.M500, deviceSubType);

            // Each domain item is converted one by one, and ToArray builds the array before it is
            // wrapped; an empty service result gives an empty Data array with Success status.
            return ResponseWithData<OfficerDetailsModel[]>.Success(officers.Select(x => _messageMutator.Convert(x)).ToArray());
        }
    }
}
