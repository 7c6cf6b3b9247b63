/*
 * Serves firmware details and firmware files over versioned HTTP routes. Lookups by id or by
 * device type go through the firmware service, and the message mutator maps the results to
 * response models. A download passes two checks in order before any file work: the
 * enabled-operations flag, then a Did lookup from the base controller's SerialNumber. Failing the
 * first throws EmapiResponseException with 403, and failing the second throws it with 400. Only
 * after both checks is the firmware loaded and its length copied to the response before the stream
 * is returned.
 */
namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.V1;

using Asp.Versioning;
using Base;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Serialization;
using Exceptions;
using Microsoft.AspNetCore.Mvc;
using Models.EMAPI;
using Models.EMAPI.Firmware;
using Mutators;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.WG;
using ControllerBase = Base.ControllerBase;

/// <summary>
/// Represents an API controller to manage firmware
/// </summary>
[ApiController]
[Route("api/[controller]")]
[ApiVersion("1.0")]
public class FirmwareController: ControllerBase
{
    private readonly IFirmwareService _firmwareService;
    private readonly IFirmwareMessageMutator _messageMutator;
    private readonly WG.IDeviceResolver _deviceResolver;
    /// <summary>
    /// Its FirmwareUpgrade flag is read only by DownloadAsync, so GetAsync and GetLatestAsync still
    /// answer when upgrades are switched off.
    /// </summary>
    private readonly EnabledDeviceOperations _enabledDeviceOperations;
    private readonly IDeviceLogger<FirmwareController> _logger;

    /// <summary>
    /// Create a new instance of <see cref="FirmwareController"/>
    /// </summary>
    /// <param name="firmwareService"><see cref="IFirmwareService"/></param>
    /// <param name="messageMutator"><see cref="IFirmwareMessageMutator"/></param>
    /// <param name="deviceResolver"><see cref="WG.IDeviceResolver"/></param>
    /// <param name="jsonSerializer"><see cref="IJsonSerializer"/></param>
    /// <param name="enabledDeviceOperations">Device permissions</param>
    /// <param name="logger"><see cref="IDeviceLogger{FirmwareController}"/></param>
    public FirmwareController(IFirmwareService firmwareService,
                              IFirmwareMessageMutator messageMutator,
                              WG.IDeviceResolver deviceResolver,
                              IJsonSerializer jsonSerializer,
                              EnabledDeviceOperations enabledDeviceOperations,
                              IDeviceLogger<FirmwareController> logger)
                                : base(jsonSerializer)
    {
        _firmwareService = firmwareService;
        _messageMutator = messageMutator;
        _deviceResolver = deviceResolver;
        _enabledDeviceOperations = enabledDeviceOperations;
        _logger = logger;
    }

    /// <summary>
    /// Get firmware by Id
    /// </summary>
    /// <param name="firmwareId">The firmware Id</param>
    /// <returns><see cref="FirmwareResponseModel"/></returns>
    [HttpGet("{firmwareId}")]
    public async Task<ResponseWithData<FirmwareResponseModel>> GetAsync([FromRoute] Guid firmwareId)
    {
        _logger.LogInformation("Received Get Firmware by Id request: firmwareId = {FirmwareId}", firmwareId);

        var firmwareDetails = await _firmwareService.GetFirmwareDetailsAsync(firmwareId);

        return ResponseWithData<FirmwareResponseModel>.Success(_messageMutator.Convert(firmwareDetails));
    }

    /// <summary>
    /// Get the latest firmware for the specified device type
    /// </summary>
    /// <param name="deviceType">The device type</param>
    /// <returns><see cref="FirmwareResponseModel"/></returns>
    [HttpGet("{deviceType}/latest")]
    public async Task<ObjectResult> GetLatestAsync([FromRoute] string deviceType)
    {
        _logger.LogInformation("Received Get Latest Firmware request: deviceType = {DeviceType}", deviceType);

        // A null result means no firmware exists for the type. The branch below turns it into a
        // 404 naming the type, so the mutator never receives null.
        var firmwareDetails = await _firmwareService.GetLatestLteFirmwareDetailsAsync(deviceType);

        return firmwareDetails != null
                   ? BuildObjectResult(_messageMutator.Convert(firmwareDetails))
                   : BuildErrorObjectResult("No firmware exists for device type " + deviceType, System.Net.HttpStatusCode.NotFound);
    }

    /// <summary>
    /// Download firmware
    /// </summary>
    /// <param name="firmwareId">The firmware Id</param>
    /// <returns>The firmware file</returns>
    [HttpGet("{firmwareId}/download")]
    public async Task<IActionResult> DownloadAsync([FromRoute] Guid firmwareId)
    {
        _logger.LogInformation("Received Download Firmware request: firmwareId = {FirmwareId}", firmwareId);

        // This check runs before the Did lookup, so a disabled flag gives 403 even for a serial
        // number that has no Did.
        if (!_enabledDeviceOperations.FirmwareUpgrade)
        {
            _logger.LogWarning("Firmware download is not permitted");
            throw new EmapiResponseException(System.Net.HttpStatusCode.Forbidden, BaseResponse.Error("Firmware download is not permitted", 403));
        }

        // The Did is passed to LoadFirmwareAsync, so a null here is rejected with 400 before the
        // service is called.
        var did = _deviceResolver.GetDidBySerialNumber(SerialNumber);
        if (did == null)
        {
            _logger.LogWarning("Unable to find Did of device trying to upgrade firmware");
            throw new EmapiResponseException(System.Net.HttpStatusCode.BadRequest, BaseResponse.Error("Unable to find Did of device trying to upgrade firmware", 400));
        }
        
        // The length is available as soon as this await completes. The stream element must be
        // awaited separately, which happens after the header is set.
        var (stream, length) = await _firmwareService.LoadFirmwareAsync(firmwareId, did);

        // Setting ContentLength before File runs lets the response carry the length reported by
        // the service.
        Response.ContentLength = length;
        var destStream = await stream;
        return File(destStream, "application/octet-stream", BuildFirmwareFilename());
    }

    private string BuildFirmwareFilename()
    {
        // Every download gets this same name, whatever firmwareId was requested.
        return "firmware.tar.gz";
    }
}
