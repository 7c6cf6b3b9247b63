/*
 * Returns officer configuration for one device configuration. The route id and an optional device
 * subtype, together with the AgencyId the base controller supplies, go to the configuration
 * service. Each returned officer record is passed through the message mutator, and the resulting
 * array is wrapped in a success response.
 */
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.WG;
using Microsoft.AspNetCore.Mvc;
using Minotor.Boundary.WebAPI.Attributes;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Minotor.Boundary.WebAPI.Models.EMAPI.Configuration;
using Minotor.Boundary.WebAPI.Mutators;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI
{
    [Route("api/[controller]")]
    [ApiController]
    [WGRegisteredDevice]
    public class ConfigurationsController : ControllerBase
    {
        private readonly IConfigurationService _configurationService;
        private readonly IConfigurationMessageMutator _messageMutator;
        private readonly IDeviceLogger<ConfigurationsController> _logger;


        public ConfigurationsController(IConfigurationService configurationService,
                                         IConfigurationMessageMutator messageMutator,
                                         IJsonSerializer jsonSerializer,
                                         IDeviceLogger<ConfigurationsController> logger)
            : base(jsonSerializer)
        {
            _configurationService = configurationService;
            _messageMutator = messageMutator;
            _logger = logger;
        }

        /// <summary>
        /// deviceSubType is "default" when the query string omits it; an empty result from the
        /// service still yields a success response carrying an empty array.
        /// </summary>
        [HttpGet("{deviceConfigurationId}/officers")]
        public async Task<ResponseWithData<OfficerDetailsModel[]>> GetOfficersConfigurationAsync(
            [FromRoute] Guid deviceConfigurationId,
            [FromQuery] string deviceSubType = "default")
        {
            _logger.LogDebug($"Received Officers Configuration request for {nameof(deviceConfigurationId)}: {deviceConfigurationId} and {nameof(deviceSubType)}: {deviceSubType}");
            // ToArray materializes the sequence, so Convert runs once per record here, before the
            // response object is built, rather than lazily later.
            return ResponseWithData<OfficerDetailsModel[]>.Success(
                (await _configurationService.GetOfficerDetailsAsync(AgencyId, deviceConfigurationId, deviceSubType))
                .Select(x =>
                {
                    return _messageMutator.Convert(x);
                }
                ).ToArray());
        }
    }
}
