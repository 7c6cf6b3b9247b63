/*
 * Serves version 1.0 of the officers' settings for one device configuration. The action reads the
 * tenant id through the base class's AgencyId. It asks IOfficerConfigurationProvider for the
 * officers' details with password version V1 and returns them in the success envelope.
 */
using Asp.Versioning;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WebAPI.Attributes;
using Minotor.Boundary.WebAPI.Controllers.EMAPI.Base;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Minotor.Boundary.WebAPI.Models.EMAPI.Configuration;
using Minotor.Boundary.WebAPI.Services;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.V1
{
    /// <summary>
    /// Version 1.0 of the officer settings endpoint; every action requires a registered WG device.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    [ApiVersion("1.0")]
    [WGRegisteredDevice]
    public class ConfigurationsController : Base.ControllerBase
    {
        private readonly IOfficerConfigurationProvider _officerConfigurationProvider;

        public ConfigurationsController(
            IOfficerConfigurationProvider officerConfigurationProvider,
            IJsonSerializer jsonSerializer) : base(jsonSerializer)
        {
            _officerConfigurationProvider = officerConfigurationProvider;
        }

        /// <summary>
        /// The [controller] token makes the path
        /// api/Configurations/{deviceConfigurationId}/officers. AgencyId is evaluated before the
        /// provider is called, so a bad agency header throws before any lookup.
        /// </summary>
        [HttpGet("{deviceConfigurationId}/officers")]
        public async Task<ResponseWithData<OfficerDetailsModel[]>> GetOfficersConfigurationAsync(
            [FromRoute] Guid deviceConfigurationId,
            [FromQuery] string deviceSubType = "default")
        {
            // Uses PasswordVersion.V1; the V2 controller differs only in this value.
            var officersDetails = await _officerConfigurationProvider
                .GetOfficersDetailsAsync(AgencyId, deviceConfigurationId, deviceSubType, PasswordVersion.V1);
            
            // Returning the envelope as the action's value gives a 200 response without going
            // through BuildObjectResult.
            return ResponseWithData<OfficerDetailsModel[]>.Success(officersDetails);
        }
    }
}
