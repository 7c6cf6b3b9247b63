/*
 * Serves firmware metadata and binary downloads: lookup by firmware id, the latest release for a
 * device type, and a streamed download. The two lookups pass the service's FirmwareDetails through
 * the message mutator into a ResponseWithData envelope. Downloads are gated by the shared
 * EnabledDeviceOperations switches. The response length is taken from the firmware service rather
 * than from the stream.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.M500;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.M500;
using Minotor.Boundary.WebAPI.Exceptions;
using Minotor.Boundary.WebAPI.Models.M500;
using Minotor.Boundary.WebAPI.Models.M500.Firmware;
using Minotor.Boundary.WebAPI.Mutators;
using Microsoft.AspNetCore.Mvc;

namespace Minotor.Boundary.WebAPI.Controllers.M500
{
    [Route("api/[controller]")]
    [ApiController]
    public class FirmwareController : ControllerBase
    {
        private readonly IFirmwareService _firmwareService;
        private readonly IFirmwareMessageMutator _messageMutator;
        /// <summary>
        /// Its FirmwareUpgrade flag decides whether DownloadAsync serves the file or answers 403.
        /// </summary>
        private readonly EnabledDeviceOperations _enabledDeviceOperations;
        private readonly IDeviceLogger<FirmwareController> _logger;

        public FirmwareController(
            IFirmwareService firmwareService,
            IFirmwareMessageMutator messageMutator,
            IJsonSerializer jsonSerializer,
            EnabledDeviceOperations enabledDeviceOperations,
            IDeviceLogger<FirmwareController> logger) : base(jsonSerializer)
        {
            _firmwareService = firmwareService;
            _messageMutator = messageMutator;
            _enabledDeviceOperations = enabledDeviceOperations;
            _logger = logger;
        }

        /// <summary>
        /// These endpoints carry no [M500Registered], unlike most device actions in
        /// DevicesController.
        /// </summary>
        [HttpGet("{firmwareId}")]
        public async Task<ResponseWithData<FirmwareResponseModel>> GetAsync([FromRoute] Guid firmwareId)
        {
            _logger.LogInformation($"Received Get Firmware by Id request: firmwareId = {firmwareId}");
            FirmwareDetails firmwareDetails = await _firmwareService.GetFirmwareDetailsAsync(firmwareId);
            
            return ResponseWithData<FirmwareResponseModel>.Success(
                _messageMutator.Convert(firmwareDetails));
        }

        [HttpGet("{deviceType}/latest")]
        public async Task<ResponseWithData<FirmwareResponseModel>> GetLatestAsync([FromRoute] DeviceType deviceType)
        {
            _logger.LogInformation($"Received Get Latest Firmware request: deviceType = {deviceType}");
            FirmwareDetails firmwareDetails = await _firmwareService.GetLatestFirmwareDetailsAsync(deviceType);
            
            return ResponseWithData<FirmwareResponseModel>.Success(
                _messageMutator.Convert(firmwareDetails));
        }

        [HttpGet("{firmwareId}/download")]
        public async Task<IActionResult> DownloadAsync([FromRoute] Guid firmwareId)
        {
            _logger.LogInformation($"Received Download Firmware request: {firmwareId}");

            // This check runs before the firmware is located, so while upgrades are disabled every
            // id, including a nonexistent one, gets 403 with a BaseResponse error body.
            if (!_enabledDeviceOperations.FirmwareUpgrade)
            {
                _logger.LogWarning("Firmware download is not permitted");
                throw new M500ResponseException(HttpStatusCode.Forbidden, BaseResponse.Error("Firmware download is not permitted", 403));
            }
            
            (Task<Stream> stream, long streamLength) = await _firmwareService.LoadFirmwareAsync(firmwareId);
            // The service supplies the length separately from a stream task that is still pending.
            // The header is set from that length first, and the stream is awaited only afterwards.
            Response.ContentLength = streamLength;
            
            var fileStream = await stream;
            
            return File(fileStream, "application/octet-stream", BuildFirmwareFilename());
        }

        /// <summary>
        /// The download name is fixed, whichever firmware id is requested.
        /// </summary>
        private string BuildFirmwareFilename() =>
            "firmware.tar.gz";
    }
}
