namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.V1;

using Asp.Versioning;
using Attributes;
using Base;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Services.WG.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Models.EMAPI;
using Models.EMAPI.Device;
using Mutators;
using Services;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.WG;
using Validation;
using ControllerBase = Base.ControllerBase;

/// <summary>
/// Represents an API controller to manage devices
/// </summary>
[ApiController]
[Route("api/[controller]")]
[ApiVersion("1.0")]
public class DevicesController: ControllerBase
{
    private readonly IValidator<RegisterDeviceRequestModel> _registerDeviceRequestModelValidator;
    private readonly IValidator<CreateGeoLocationRequestModel> _deviceGeoLocationRequestModelValidator;
    private readonly IDeviceService _deviceService;
    private readonly IDeviceMessageMutator _messageMutator;
    private readonly IDeviceLogger<DevicesController> _logger;
    private readonly IDeviceConfigurationProvider _deviceConfigurationProvider;

    /// <summary>
    /// Create a new instance of <see cref="DevicesController"/>
    /// </summary>
    /// <param name="deviceService"><see cref="IDeviceService"/></param>
    /// <param name="registerDeviceRequestModelValidator"><see cref="RegisterDeviceRequestModel"/></param>
    /// <param name="deviceGeoLocationRequestModelValidator"><see cref="CreateGeoLocationRequestModel"/></param>
    /// <param name="messageMutator"></param>
    /// <param name="jsonSerializer"><see cref="IJsonSerializer"/></param>
    /// <param name="deviceConfigurationProvider"><see cref="IDeviceConfigurationProvider"/></param>
    /// <param name="logger"><see cref="IDeviceLogger{DevicesController}"/></param>
    public DevicesController(IDeviceService deviceService,
                             IValidator<RegisterDeviceRequestModel> registerDeviceRequestModelValidator,
                             IValidator<CreateGeoLocationRequestModel> deviceGeoLocationRequestModelValidator,
                             IDeviceMessageMutator messageMutator,
                             IJsonSerializer jsonSerializer,
                             IDeviceConfigurationProvider deviceConfigurationProvider,
                             IDeviceLogger<DevicesController> logger)
                               : base(jsonSerializer)
                               
    {
        _registerDeviceRequestModelValidator = registerDeviceRequestModelValidator;
        _deviceGeoLocationRequestModelValidator = deviceGeoLocationRequestModelValidator;
        _deviceService = deviceService;
        _messageMutator = messageMutator;
        _deviceConfigurationProvider = deviceConfigurationProvider;
        _logger = logger;
    }

    /// <summary>
    /// Register a device and its details
    /// </summary>
    /// <param name="model"><see cref="RegisterDeviceRequestModel"/></param>
    /// <returns><see cref="RegisterDeviceResponseModel"/></returns>
    [WGAuthorizeAgency]
    [HttpPost]
    public async Task<ResponseWithData<RegisterDeviceResponseModel>> RegisterDeviceAsync([FromBody] RegisterDeviceRequestModel model)
    {
        _logger.LogInformation("Received Register Device request: friendlyName = {FriendlyName}, serialNumber = {SerialNumber}, firmware version = {FirmwareVersion}, config version = {ConfigVersion}", 
            model.FriendlyName, model.SerialNumber, model.FirmwareVersion, model.ConfigVersion);
        
        // The validator throws on an invalid model, so it never reaches the conversion and
        // registration steps below.
        await _registerDeviceRequestModelValidator.ValidateAsync(model);

        // AgencyId comes from the base controller, which the WGAuthorizeAgency attribute is
        // expected to have settled for this request; the device is tied to that agency rather than
        // to anything in the body.
        var device = _messageMutator.Convert(model, AgencyId);

        // Assignment info is passed through unconverted, alongside the converted device.
        var registeredDevice = await _deviceService.RegisterDeviceAsync(device, model.AssignmentInfo);

        return ResponseWithData<RegisterDeviceResponseModel>.Success(_messageMutator.Convert(registeredDevice));
    }

    /// <summary>
    /// Handle the update of status information from a boundary
    /// </summary>
    /// <param name="deviceId">The Device ID</param>
    /// <param name="model"><see cref="UpdateDeviceStatusRequestModel"/></param>
    /// <returns><see cref="UpdateDeviceStatusResponseModel"/></returns>
    [WGRegisteredDevice]
    [HttpPost("{deviceId}/status")]
    public async Task<ResponseWithData<UpdateDeviceStatusResponseModel>> UpdateDeviceStatusAsync([FromRoute] string deviceId, UpdateDeviceStatusRequestModel model)
    {
        _logger.LogDebug("Received Update Device Status request: deviceId = {DeviceId}", deviceId);

        var deviceStatus = _messageMutator.Convert(model);

        // deviceId is bound as a string on this route only, so Guid.Parse throws FormatException
        // for a malformed id instead of the route failing to match.
        var updatedTime = await _deviceService.UpdateDeviceStatusAsync(Guid.Parse(deviceId), deviceStatus);

        return ResponseWithData<UpdateDeviceStatusResponseModel>.Success(new UpdateDeviceStatusResponseModel
        {
            SystemTime = _messageMutator.Convert(updatedTime.ToUniversalTime())
        });
    }

    /// <summary>
    /// Get the status of a device configuration
    /// </summary>
    /// <param name="deviceId">The device id</param>
    /// <returns><see cref="ObjectResult"/></returns>
    [WGRegisteredDevice]
    [HttpGet("{deviceId}/configstatus")]
    public async Task<IActionResult> GetDeviceConfigurationStatusAsync([FromRoute] Guid deviceId)
    {
        // The provider builds the whole action result, including status code, so this action adds
        // nothing of its own.
        return await _deviceConfigurationProvider.GetDeviceConfigurationStatusAsync(deviceId, AgencyId);
    }

    /// <summary>
    /// Download configuration file from the latest device configuration
    /// </summary>
    /// <param name="deviceId">The device id</param>
    /// <returns><see cref="ObjectResult"/></returns>
    [WGRegisteredDevice]
    [HttpGet("{deviceId}/configuration")]
    public async Task<IActionResult> DownloadDeviceConfigurationAsync([FromRoute] Guid deviceId)
    {
        try
        {
            // Argument order here is agency then device, the reverse of the status call above.
            return await _deviceConfigurationProvider.DownloadDeviceConfigurationAsync(AgencyId, deviceId);
        }
        catch (ConfigurationDownloadNotAllowedException e)
        {
            _logger.LogWarning(e.Message);
            // A refused download is reported to the device as 400 and logged as a warning, not
            // left to surface as a server error.
            return BuildErrorObjectResult(e.Message, System.Net.HttpStatusCode.BadRequest);
        }
    }

    /// <summary>
    /// Get the firmware for the device
    /// </summary>
    /// <param name="deviceId">The device id</param>
    /// <returns><seealso cref="DeviceFirmwareResponseModel"/></returns>
    [WGRegisteredDevice]
    [HttpGet("{deviceId}/firmware")]
    public async Task<ObjectResult> GetDeviceFirmwareAsync([FromRoute] Guid deviceId)
    {
        _logger.LogInformation("Received Device Firmware request: deviceId = {DeviceId}", deviceId);

        var firmwareDetails = await _deviceService.GetFirmwareDetailsAsync(deviceId);

        // A null from the service means the device has no firmware, answered as 404 rather than an
        // empty success.
        return firmwareDetails != null
            ? BuildObjectResult(_messageMutator.Convert(firmwareDetails))
            : BuildErrorObjectResult("No firmware exists", System.Net.HttpStatusCode.NotFound);
    }

    /// <summary>
    /// Create a device metric message
    /// </summary>
    /// <param name="deviceId">The device id</param>
    /// <param name="model"><seealso cref="CreateMetricRequestModel"/></param>
    /// <returns>Metric Id</returns>
    [WGRegisteredDevice]
    [HttpPost("{deviceId}/metrics")]
    public async Task<ObjectResult> CreateMetricAsync([FromRoute] Guid deviceId,
                                                      CreateMetricRequestModel model)
    {
        _logger.LogDebug("Received Create Device Metric request: deviceId = {DeviceId}, fileName = {FileName}", deviceId, model.FileName);

        // Only the file name is recorded here; the content arrives later through the upload route
        // with the returned metric id.
        var metricId = await _deviceService.CreateMetricAsync(deviceId, model.FileName);

        return BuildObjectResult(metricId, System.Net.HttpStatusCode.Created);
    }

    /// <summary>
    /// Upload zip file containing device metrics
    /// </summary>
    /// <param name="deviceId">The device id</param>
    /// <param name="metricId">Metric id</param>
    /// <param name="data">The device metrics zip file in binary form</param>
    /// <returns>The asset status</returns>
    [WGRegisteredDevice]
    [HttpPost("{deviceId}/metrics/{metricId}")]
    public async Task<ObjectResult> UploadMetricAsync([FromRoute] Guid deviceId,
                                                      [FromRoute] Guid metricId,
                                                      IFormFile data)
    {
        _logger.LogDebug("Received Upload Device Metric request: deviceId = {DeviceId}, metricId = {MetricId}", deviceId, metricId);

        // The form file stream is handed to the service, which must finish reading it before the
        // request ends.
        var assetStatus = await _deviceService.UploadMetricAsync(deviceId, metricId, data.FileName, data.OpenReadStream());

        return BuildObjectResult(assetStatus, System.Net.HttpStatusCode.Created);
    }

    /// <summary>
    /// Create a new state capture
    /// </summary>
    /// <param name="deviceId">The device id</param>
    /// <param name="model"><see cref="CreateStateCaptureRequestModel"/></param>
    /// <returns><see cref="CreateStateCaptureResponseModel"/></returns>
    [WGRegisteredDevice]
    [HttpPost("{deviceId:guid}/stateCaptures")]
    public async Task<ObjectResult> CreateStateCaptureAsync([FromRoute] Guid deviceId, CreateStateCaptureRequestModel model)
    {
        _logger.LogDebug("Received Create State Capture request: deviceId = {DeviceId}, fileName = {FileName}", deviceId, model.FileName);

        // Creating a capture only reserves an id for a file name; the upload and the Uri update
        // below refer back to that id.
        var stateCaptureId = await _deviceService.CreateStateCaptureAsync(deviceId, model.FileName);

        return BuildObjectResult(new CreateStateCaptureResponseModel(stateCaptureId), System.Net.HttpStatusCode.Created);
    }

    /// <summary>
    /// Upload a new state capture (Create)
    /// </summary>
    /// <param name="deviceId">The device Id</param>
    /// <param name="stateCaptureId">The state capture Id</param>
    /// <param name="data">state capture file in binary form</param>
    /// <returns>Create State Capture Response <see cref="CreateStateCaptureResponseModel"/></returns>
    [WGRegisteredDevice]
    [DisableFormValueModelBinding]
    [HttpPost("{deviceId:guid}/stateCaptures/{stateCaptureId:guid}")]
    public async Task<ObjectResult> UploadStateCaptureAsync([FromRoute] Guid deviceId, [FromRoute] Guid stateCaptureId, IFormFile data)
    {
        _logger.LogInformation("Received Upload State Capture request: deviceId = {DeviceId}, stateCaptureId = {StateCaptureId}", deviceId,
            stateCaptureId);

        // Length is passed with the stream so the service knows the expected size without
        // buffering it.
        await _deviceService.UploadStateCaptureAsync(deviceId, stateCaptureId, data.FileName, data.OpenReadStream(), data.Length);

        return BuildObjectResult(new CreateStateCaptureResponseModel(stateCaptureId), System.Net.HttpStatusCode.Created);
    }

    /// <summary>
    /// Update a State Capture with the Uri it has been uploaded to
    /// </summary>
    /// <param name="deviceId">The device Id</param>
    /// <param name="stateCaptureId">The state capture id</param>
    /// <param name="model"><see cref="UpdateStateCaptureRequestModel"/></param>
    /// <returns>The model <see cref="UpdateStateCaptureResponseModel"/></returns>
    [WGRegisteredDevice]
    [DisableFormValueModelBinding]
    [HttpPut("{deviceId:guid}/stateCaptures/{stateCaptureId:guid}")]
    public async Task<ObjectResult> UpdateStateCaptureAsync([FromRoute] Guid deviceId, [FromRoute] Guid stateCaptureId,
                                                            UpdateStateCaptureRequestModel model)
    {
        _logger.LogInformation("Received Update State Capture request: deviceId = {DeviceId}, stateCaptureId = {StateCaptureId}", deviceId,
            stateCaptureId);

        // Only the Uri is stored; the response echoes the same capture id.
        await _deviceService.UpdateStateCaptureAsync(deviceId, stateCaptureId, model.Uri);

        return BuildObjectResult(new UpdateStateCaptureResponseModel(stateCaptureId));
    }

    /// <summary>
    /// Create a device presence
    /// </summary>
    /// <param name="deviceId">The device Id</param>
    /// <param name="model"><see cref="CreateDevicePresenceRequestModel"/></param>
    /// <returns>Http Status Code - Created</returns>
    [WGRegisteredDevice]
    [HttpPost("{deviceId}/presence")]
    public async Task<ObjectResult> CreateDevicePresenceAsync([FromRoute] Guid deviceId, [FromBody] CreateDevicePresenceRequestModel model)
    {
        _logger.LogDebug("Received Create Device Presence request: deviceId = {DeviceId}, model = '{Model}'", deviceId, model);
        
        // Geo location and statistics are optional and stay null when absent; presence is always
        // converted and must be present in the body.
        await _deviceService.UpdateDevicePresenceAsync(deviceId,
                                                       _messageMutator.Convert(model.Presence),
                                                       model.GeoLocationPolicy,
                                                       model.GeoLocation == null? null: _messageMutator.Convert(model.GeoLocation),
                                                       model.DeviceStatistics != null ? _messageMutator.Convert(model.DeviceStatistics) : null);
        
        // Task.FromResult only wraps a value already computed; the work happened in the awaited
        // call above.
        return await Task.FromResult(BuildObjectResult(System.Net.HttpStatusCode.Created));
    }

    /// <summary>
    /// Update geo location of the device
    /// </summary>
    /// <param name="deviceId">The device Id</param>
    /// <param name="model"><see cref="CreateGeoLocationRequestModel"/></param>
    /// <returns>Http Status Code - Created</returns>
    [WGRegisteredDevice]
    [HttpPost("{deviceId}/geoLocation")]
    public async Task<ObjectResult> CreateGeoLocationAsync([FromRoute] Guid deviceId, [FromBody] CreateGeoLocationRequestModel model)
    {
        _logger.LogDebug("Received Create Geo Location request: deviceId = {DeviceId}, model = '{Model}'", deviceId, model);
        
        // The validator throws on an invalid model (e.g. no geo location), so the update below only
        // runs for a valid one.
        await _deviceGeoLocationRequestModelValidator.ValidateAsync(model);

        await _deviceService.UpdateDeviceGeoLocationAsync(deviceId, 
                                                          _messageMutator.Convert(model.GeoLocation), 
                                                          model.DeviceStatistics != null ? _messageMutator.Convert(model.DeviceStatistics) : null);
        
        return await Task.FromResult(BuildObjectResult(System.Net.HttpStatusCode.Created));
    }

    /// <summary>
    /// Update the cameras for a device
    /// </summary>
    /// <param name="deviceId">The device Id</param>
    /// <param name="model"><see cref="CreateCamerasRequestModel"/></param>
    /// <returns>Http Status Code - Created</returns>
    [WGRegisteredDevice]
    [HttpPost("{deviceId}/cameras")]
    public async Task<ObjectResult> CreateCamerasAsync([FromRoute] Guid deviceId, [FromBody] CreateCamerasRequestModel model)
    {
        _logger.LogDebug("Received Create Cameras request: deviceId = {DeviceId}, model = '{Model}'", deviceId, model);
        
        await _deviceService.UpdateDeviceCamerasAsync(deviceId, 
                                                      model.Cameras.Select(x => _messageMutator.Convert(x)).ToArray(),
                                                      model.Mics?.Select(x => _messageMutator.Convert(x)).ToArray(),
                                                      model.GeoLocation == null ? null : _messageMutator.Convert(model.GeoLocation),
                                                      model.DeviceStatistics != null ? _messageMutator.Convert(model.DeviceStatistics) : null);
        
        return await Task.FromResult(BuildObjectResult(System.Net.HttpStatusCode.Created));
    }
}
