/*
 * Serves version 2.0 of the officers' settings, on the same route template as version 1.0, with
 * Asp.Versioning choosing by the requested API version. It requires a registered WG device and
 * reads the tenant through the base class's AgencyId. It asks IOfficerConfigurationProvider for
 * the officers' details with password version V2.
 */
using Minotor.Boundary.Domain;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WebAPI.Attributes;
using Minotor.Boundary.WebAPI.Controllers.EMAPI.Base;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Minotor.Boundary.WebAPI.Models.EMAPI.Configuration;
using Minotor.Boundary.WebAPI.Services;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.V2
{
    [ApiController]
    [Route("api/[controller]")]
    [ApiVersion("2.0")]
    [WGRegisteredDevice]
    public class ConfigurationsController : Base.ControllerBase
    {
        /// <summary>
        /// Scoped per request, as registered in AddApiServices.
        /// </summary>
        private readonly IOfficerConfigurationProvider _officerConfigurationProvider;

        public ConfigurationsController(
            IOfficerConfigurationProvider officerConfigurationProvider,
            IJsonSerializer jsonSerializer) : base(jsonSerializer)
        {
            _officerConfigurationProvider = officerConfigurationProvider;
        }

        /// <summary>
        /// deviceSubType defaults to "default" when the query omits it.
        /// </summary>
        [HttpGet("{deviceConfigurationId}/officers")]
        public async Task<ResponseWithData<OfficerDetailsModel[]>> GetOfficersConfigurationAsync(
            [FromRoute] Guid deviceConfigurationId,
            [FromQuery] string deviceSubType = "default")
        {
            // Identical to the V1 controller except for PasswordVersion.V2, which is the only
            // difference callers of the two versions see.
            var officersDetails = await _officerConfigurationProvider
                .GetOfficersDetailsAsync(AgencyId, deviceConfigurationId, deviceSubType, PasswordVersion.V2);
            
            // Returning the envelope as the action's value yields a 200 response; errors from
            // AgencyId or the provider propagate instead.
            return ResponseWithData<OfficerDetailsModel[]>.Success(officersDetails);
        }
    }
}
