/*
 * Stores an officer's preferences for a given device type and subtype through one PUT route,
 * restricted by the class-level WGRegisteredDevice attribute. The request body is read as a raw
 * string and handed unchanged to the officer service. A success response follows once that call
 * completes.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.WebAPI.Attributes;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WebAPI.Utils;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Serialization;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI
{
    [Route("api/[controller]")]
    [ApiController]
    [WGRegisteredDevice]
    public class OfficersController : ControllerBase
    {
        private readonly IOfficerService _officerService;

        private readonly IDeviceLogger<OfficersController> _logger;

        public OfficersController(IOfficerService officerService, IJsonSerializer jsonSerializer,
            IDeviceLogger<OfficersController> logger) : base(jsonSerializer)
        {
            _officerService = officerService;

            _logger = logger;
        }

        [HttpPut("{officerId}/preferences/{deviceType}/subType/{deviceSubType}")]
        public async Task<BaseResponse> UpdatePreferencesAsync([FromRoute] Guid officerId,
            [FromRoute] DeviceType deviceType, [FromRoute] string deviceSubType)
        {
            _logger.LogDebug(
                $"Received Update Officer Preferences request: officerId = {officerId}, deviceType = {deviceType}, deviceSubType = {deviceSubType}");

            // The body is kept as an unparsed string, so the controller applies no shape or
            // content checks to the preferences.
            var requestData = await HttpRequestHelper.GetRawBodyStringAsync(Request, null);

            await _officerService.UpdatePreferencesAsync(officerId, deviceType, deviceSubType, requestData);

            // Reached only after the service call finishes; an exception from it propagates
            // instead of returning success.
            return BaseResponse.Success();
        }
    }
}
