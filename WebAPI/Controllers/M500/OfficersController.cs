/*
 * Accepts an officer's preferences for one device type and subtype and stores them through the
 * officer service. The route carries the officer id, device type and subtype. The request body is
 * read as a raw string and passed on unparsed, so its format is whatever the service accepts.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.M500;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WebAPI.Attributes;
using Minotor.Boundary.WebAPI.Models.M500;
using Minotor.Boundary.WebAPI.Utils;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Minotor.Boundary.WebAPI.Controllers.M500
{
    [Route("api/[controller]")]
    [ApiController]
    [M500Registered]
    public class OfficersController : ControllerBase
    {
        private readonly IOfficerService _officerService;
        private readonly IDeviceLogger<OfficersController> _logger;

        public OfficersController(
            IOfficerService officerService,
            IJsonSerializer jsonSerializer,
            IDeviceLogger<OfficersController> logger) : base(jsonSerializer)
        {
            _officerService = officerService;
            _logger = logger;
        }
        
        [HttpPut("{officerId}/preferences/{deviceType}/subType/{deviceSubType}")]
        public async Task<BaseResponse> UpdatePreferencesAsync([FromRoute] Guid officerId, 
            [FromRoute] DeviceType deviceType, [FromRoute] string deviceSubType)
        {
            _logger.LogDebug($"Received Update Officer Preferences request: officerId = {officerId}, deviceType = {deviceType}, deviceSubType = {deviceSubType}");

            // Because the body is read raw, no model binding or validation is applied to the
            // preferences text.
            var preferences = await HttpRequestHelper.GetRawBodyStringAsync(Request);
            await _officerService.UpdatePreferencesAsync(officerId, deviceType, deviceSubType, preferences);

            return BaseResponse.Success();
        }
    }
}
