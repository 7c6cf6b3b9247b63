namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.V1;

using Asp.Versioning;
using Attributes;
using Base;
using Domain.WG;
using Minotor.Boundary.Serialization;
using Microsoft.AspNetCore.Mvc;
using Models.EMAPI;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.WG;
using Utils;
using ControllerBase = Base.ControllerBase;

/// <summary>
/// Represents an API Controller to manage officers
/// </summary>
[ApiController]
[Route("api/[controller]")]
[ApiVersion("1.0")]
[WGRegisteredDevice]
public class OfficersController : ControllerBase
{
    private readonly IOfficerService _officerService;
    private readonly IDeviceLogger<OfficersController> _logger;

    /// <summary>
    /// Create a new instance of <see cref="OfficersController"/>
    /// </summary>
    /// <param name="officerService"><see cref="IOfficerService"/></param>
    /// <param name="jsonSerializer"><see cref="IJsonSerializer"/></param>
    /// <param name="logger"><see cref="IDeviceLogger{OfficersController}"/></param>
    public OfficersController(IOfficerService officerService, IJsonSerializer jsonSerializer, IDeviceLogger<OfficersController> logger)
    : base(jsonSerializer)
    {
        _officerService = officerService;
        _logger = logger;
    }

    /// <summary>
    /// Handle an officer preferences update
    /// </summary>
    /// <param name="officerId">The officer id</param>
    /// <param name="deviceType">The device type</param>
    /// <param name="deviceSubType">The device sub type</param>
    /// <returns><see cref="BaseResponse"/></returns>
    [HttpPut("{officerId}/preferences/{deviceType}/subType/{deviceSubType}")]
    public async Task<BaseResponse> UpdatePreferencesAsync([FromRoute] Guid officerId, [FromRoute] DeviceType deviceType, [FromRoute] string deviceSubType)
    {
        // deviceType must bind to a DeviceType value from the route, while the sub type is any
        // string.
        _logger.LogDebug("Received Update Officer Preferences request: officerId = {OfficerId}, deviceType = {DeviceType}, deviceSubType = {DeviceSubType}", 
            officerId, deviceType, deviceSubType);

        // The preferences are taken as the raw request body text, with no model binding, and
        // stored as given.
        var preferences = await HttpRequestHelper.GetRawBodyStringAsync(Request);
        
        await _officerService.UpdatePreferencesAsync(officerId, deviceType, deviceSubType, preferences);

        return BaseResponse.Success();
    }
}
