/*
 * Serves the HTTP API that devices call: anonymous registration, then status reports,
 * configuration and firmware lookups, and metric and state-capture uploads for registered devices.
 * Each action logs through the device logger, converts request models with the message mutator,
 * and calls the device service. The outcome is wrapped either in a ResponseWithData envelope or in
 * an ObjectResult from the base class builders. Configuration download is gated by the shared
 * EnabledDeviceOperations switches and can be served from a mock selected in configuration.
 * Metrics and state captures are created first, and the id returned by the create call is carried
 * in the later upload route.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.M500;
using Minotor.Boundary.Domain.M500.Configuration.Mocks;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.M500;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Validation;
using Minotor.Boundary.WebAPI.Attributes;
using Minotor.Boundary.WebAPI.Exceptions;
using Minotor.Boundary.WebAPI.Models.M500;
using Minotor.Boundary.WebAPI.Models.M500.Device;
using Minotor.Boundary.WebAPI.Mutators;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using ProblemDetails = Minotor.Boundary.WebAPI.Models.M500.ProblemDetails;

namespace Minotor.Boundary.WebAPI.Controllers.M500
{
    [Route("api/[controller]")]
    [ApiController]
    public class DevicesController : ControllerBase
    {
        /// <summary>
        /// 200 * 1024 * 1024 = 209,715,200 bytes, which is 200 MiB.
        /// </summary>
        private const int StateCaptureMaxFileSize = 200 * 1024 * 1024;
        
        private readonly IDeviceService _deviceService;
        private readonly IValidator<RegisterDeviceRequestModel> _registerDeviceRequestModelValidator;
        private readonly IDeviceMessageMutator _messageMutator;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// These shared switches are checked per request; when ConfigurationUpdate is off, the
        /// configuration download answers 403.
        /// </summary>
        private readonly EnabledDeviceOperations _enabledDeviceOperations;
        private readonly IDeviceLogger<DevicesController> _logger;

        public DevicesController(
            IDeviceService deviceService,
            IValidator<RegisterDeviceRequestModel> registerDeviceRequestModelValidator,
            IDeviceMessageMutator messageMutator,
            IJsonSerializer jsonSerializer,
            IConfiguration configuration,
            EnabledDeviceOperations enabledDeviceOperations,
            IDeviceLogger<DevicesController> logger) : base(jsonSerializer)
        {
            _deviceService = deviceService;
            _registerDeviceRequestModelValidator = registerDeviceRequestModelValidator;
            _messageMutator = messageMutator;
            _configuration = configuration;
            _enabledDeviceOperations = enabledDeviceOperations;
            _logger = logger;
        }

        /// <summary>
        /// This is the only action in the controller without [M500Registered], so a device can
        /// reach it before it has registered.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public async Task<ResponseWithData<RegisterDeviceResponseModel>> RegisterDeviceAsync([FromBody] RegisterDeviceRequestModel model)
        {
            _logger.LogInformation($"Received Register Device request: friendlyName = {model.FriendlyName}, " + 
                                   $"serialNumber = {model.SerialNumber}, firmware version = { model.FirmwareVersion}, config version = {model.ConfigVersion}");
            
            // Validation is awaited before the model is converted and stamped with the base
            // class's AgencyId.
            await _registerDeviceRequestModelValidator.ValidateAsync(model);
            
            var device = _messageMutator.Convert(model, AgencyId);
            var registration = await _deviceService.RegisterDeviceAsync(device);

            return ResponseWithData<RegisterDeviceResponseModel>.Success(_messageMutator.Convert(registration));
        }

        [M500Registered]
        [HttpPost("{deviceId}/status")]
        public async Task<ResponseWithData<UpdateDeviceStatusResponseModel>> UpdateDeviceStatusAsync(
            [FromRoute] string deviceId, UpdateDeviceStatusRequestModel model)
        {
            _logger.LogDebug($"Received Update Device Status request: deviceId = {deviceId}");
            
            var deviceStatus = _messageMutator.Convert(model);
            // Unlike the other actions, deviceId arrives as a string and is parsed here, so a
            // malformed id throws FormatException from Guid.Parse instead of failing route
            // binding.
            var systemTime = await _deviceService.UpdateDeviceStatusAsync(Guid.Parse(deviceId), deviceStatus);

            // The time returned by the status update is converted to UTC before the mutator
            // formats it into SystemTime.
            return ResponseWithData<UpdateDeviceStatusResponseModel>.Success(new UpdateDeviceStatusResponseModel
            {
                SystemTime = _messageMutator.Convert(systemTime.ToUniversalTime())
            });
        }
    
        [M500Registered]
        [HttpGet("{deviceId}/configstatus")]
        public Task<ResponseWithData<ConfigurationStatusModel>> GetDeviceConfigurationStatusAsync(
            [FromRoute] Guid deviceId)
        {
            _logger.LogDebug($"Received Device Configuration Status request: deviceId = {deviceId}");

            // The revision lookup runs inside the base class's ExecuteWithProblemDetailsAsync, and
            // this action returns that task without awaiting it.
            return ExecuteWithProblemDetailsAsync(async () =>
            {
                var revision = await _deviceService.GetConfigurationRevisionAsync(AgencyId, deviceId);

                return ResponseWithData<ConfigurationStatusModel>
                    .Success(new ConfigurationStatusModel
                    {
                        ContentRevision = revision
                    });
            });
        }

        [M500Registered]
        [HttpGet("{deviceId}/configuration")]
        public async Task<IActionResult> DownloadDeviceConfigurationAsync([FromRoute] Guid deviceId)
        {
            _logger.LogDebug($"Received Download Device Configuration request: deviceId = {deviceId}");

            // This check runs before any configuration is read, so while the switch is off every
            // deviceId gets 403 with ProblemDetails.
            if (!_enabledDeviceOperations.ConfigurationUpdate)
            {
                _logger.LogWarning("Configuration download is not permitted");
                throw new M500ResponseException(HttpStatusCode.Forbidden, new ProblemDetails
                {
                    Title = "Configuration download is not permitted"
                });
            }
            
            // A missing or blank EnableDataMocking setting means no mocking; otherwise bool.Parse
            // decides, so "True" or " false " are accepted but "1" or "yes" throw FormatException.
            var dataMocking = _configuration["EnableDataMocking"];
            // With mocking on, a generated test configuration is served for any deviceId and the
            // device service is not called.
            var configuration = (string.IsNullOrWhiteSpace(dataMocking) ? false : bool.Parse(dataMocking))
                ? M500ConfigurationMockHelper.CreateTestMock()
                : await _deviceService.GetDeviceConfiguration(AgencyId, deviceId);

            // A null configuration becomes a 404 response with the device id in the ProblemDetails
            // title.
            if (configuration == null)
            {
                throw new M500ResponseException(HttpStatusCode.NotFound, new ProblemDetails
                {
                    Title = $"No configuration exists for device '{deviceId}'"
                });
            }
            
            // The configuration is serialised into a stream and sent as a binary download under a
            // fixed filename.
            var stream = _messageMutator.ConvertM500ConfigurationToStream(configuration);

            return File(stream, "application/octet-stream", BuildConfigurationFilename());
        }
    
        [M500Registered]
        [HttpGet("{deviceId}/firmware")]
        public async Task<ObjectResult> GetDeviceFirmwareAsync([FromRoute] Guid deviceId)
        {
            _logger.LogInformation($"Received Device Firmware request: deviceId = {deviceId}");
            var firmware = await _deviceService.GetFirmwareDetailsAsync(deviceId);
            
            // A missing firmware record is returned as a 404 result rather than thrown, unlike the
            // configuration download.
            return firmware != null
                ? BuildObjectResult(_messageMutator.Convert(firmware))
                : BuildErrorObjectResult("No firmware exists", HttpStatusCode.NotFound);
        }

        [M500Registered]
        [HttpPost("{deviceId}/metrics")]
        public async Task<ObjectResult> CreateMetricAsync([FromRoute] Guid deviceId, CreateMetricRequestModel model)
        {
            _logger.LogDebug($"Received Create Device Metric request: deviceId = {deviceId}, fileName = {model.FileName}");
            // This is the first step of a metric upload: the returned id is what the client puts
            // in the metrics/{metricId} route below.
            var metricId = await _deviceService.CreateMetricAsync(deviceId, model.FileName);

            return BuildObjectResult(metricId, HttpStatusCode.Created);
        }
        
        [M500Registered]
        [HttpPost("{deviceId}/metrics/{metricId}")]
        public async Task<ObjectResult> UploadMetricAsync([FromRoute] Guid deviceId, [FromRoute] Guid metricId, IFormFile data)
        {
            _logger.LogDebug($"Received Upload Device Metric request: deviceId = {deviceId}, metricId = {metricId}");
            // The form file's name and a read stream over its content go to the service, and the
            // asset status it returns is echoed with 201.
            var assetStatus = await _deviceService.UploadMetricAsync(deviceId, metricId, data.FileName, data.OpenReadStream());

            return BuildObjectResult(assetStatus, HttpStatusCode.Created);
        }
    
        [M500Registered]
        [HttpPost("{deviceId:guid}/stateCaptures")]
        public async Task<ObjectResult> CreateStateCaptureAsync([FromRoute] Guid deviceId, CreateStateCaptureRequestModel model)
        {
            _logger.LogDebug($"Received Create State Capture request: deviceId = {deviceId}, fileName = {model.FileName}");
            // This returns the id that the client must use in the stateCaptures/{stateCaptureId}
            // upload and update routes.
            var stateCaptureId = await _deviceService.CreateStateCaptureAsync(deviceId, model.FileName);

            return BuildObjectResult(new CreateStateCaptureResponseModel(stateCaptureId), HttpStatusCode.Created);
        }
    
        [M500Registered]
        [DisableFormValueModelBinding]
        [HttpPost("{deviceId:guid}/stateCaptures/{stateCaptureId:guid}")]
        public async Task<ObjectResult> UploadStateCaptureAsync([FromRoute] Guid deviceId,
            [FromRoute] Guid stateCaptureId, IFormFile data)
        {
            _logger.LogInformation($"Received Upload State Capture request: deviceId = {deviceId}, stateCaptureId = {stateCaptureId}");
            // Unlike the metric upload, the file's length is also passed, and the response echoes
            // the route's stateCaptureId rather than a value from the service.
            await _deviceService.UploadStateCaptureAsync(deviceId, stateCaptureId, data.FileName, data.OpenReadStream(), data.Length);

            return BuildObjectResult(new CreateStateCaptureResponseModel(stateCaptureId), HttpStatusCode.Created);
        }
    
        [M500Registered]
        [DisableFormValueModelBinding]
        [HttpPut("{deviceId:guid}/stateCaptures/{stateCaptureId:guid}")]
        public async Task<ObjectResult> UpdateStateCaptureAsync([FromRoute] Guid deviceId,
            [FromRoute] Guid stateCaptureId, UpdateStateCaptureRequestModel model)
        {
            _logger.LogInformation($"Received Update State Capture request: deviceId = {deviceId}, stateCaptureId = {stateCaptureId}");
            // Only the model's Uri is passed to the service; the response echoes the id with the
            // builder's default status instead of 201.
            await _deviceService.UpdateStateCaptureAsync(deviceId, stateCaptureId, model.Uri);
            return BuildObjectResult(new UpdateStateCaptureResponseModel(stateCaptureId));
        }

        private static string BuildConfigurationFilename()
        {
            // Every configuration download uses this name, whichever device is asking and whether
            // or not the data is mocked.
            return "config_active.xml";
        }
    }
}
