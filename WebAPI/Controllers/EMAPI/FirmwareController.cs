/*
 * Serves firmware metadata and firmware file downloads to devices. A lookup by id wraps the
 * converted details in a success response. A lookup of the latest firmware for a device type
 * returns a 404 error result when the service finds none. A download must pass two checks in
 * order: first the FirmwareUpgrade setting, then resolving the device's did from the base class's
 * SerialNumber. Only then does it load the file stream and its length. Each failed check is logged
 * and thrown as an EmapiResponseException carrying the HTTP status.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Minotor.Boundary.WG;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.Domain;
using Minotor.Boundary.WebAPI.Exceptions;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WebAPI.Mutators;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Minotor.Boundary.WebAPI.Models.EMAPI.Firmware;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI
{
    [Route("api/[controller]")]
    [ApiController]
    public class FirmwareController : ControllerBase
    {
        private readonly IFirmwareService _firmwareService;
        private readonly IFirmwareMessageMutator _messageMutator;
        private readonly IDeviceResolver _deviceResolver;
        /// <summary>
        /// Settings object; its FirmwareUpgrade flag decides whether downloads are allowed at all.
        /// </summary>
        private readonly EnabledDeviceOperations _enabledDeviceOperations;

        private readonly IDeviceLogger<FirmwareController> _logger;

        public FirmwareController(
            IFirmwareService firmwareService, IFirmwareMessageMutator messageMutator,
            IDeviceResolver deviceResolver, IJsonSerializer jsonSerializer,
            EnabledDeviceOperations enabledDeviceOperations, IDeviceLogger<FirmwareController> logger) : base(jsonSerializer)
        {
            _firmwareService = firmwareService;
            _messageMutator = messageMutator;
            _deviceResolver = deviceResolver;
            _enabledDeviceOperations = enabledDeviceOperations;

            _logger = logger;
        }

        [HttpGet("{firmwareId}")]
        public async Task<ResponseWithData<FirmwareResponseModel>> GetAsync([FromRoute] Guid firmwareId)
        {
            _logger.LogInformation($"Received Get Firmware by Id request: firmwareId = {firmwareId}");

            var firmwareDetails = await _firmwareService.GetFirmwareDetailsAsync(firmwareId);

            return ResponseWithData<FirmwareResponseModel>.Success(_messageMutator.Convert(firmwareDetails));
        }

        [HttpGet("{deviceType}/latest")]
        public async Task<ObjectResult> GetLatestAsync([FromRoute] string deviceType)
        {
            _logger.LogInformation("Received Get Latest Firmware request: deviceType = " + deviceType);

            var firmwareDetails = await _firmwareService.GetLatestLteFirmwareDetailsAsync(deviceType);

            // A null result becomes a NotFound error naming the requested type; for example,
            // deviceType "abc" yields "No firmware exists for device type abc".
            return firmwareDetails != null
                ? BuildObjectResult(_messageMutator.Convert(firmwareDetails))
                : BuildErrorObjectResult("No firmware exists for device type " + deviceType, HttpStatusCode.NotFound);
        }

        [HttpGet("{firmwareId}/download")]
        public async Task<IActionResult> DownloadAsync([FromRoute] Guid firmwareId)
        {
            _logger.LogInformation($"Received Download Firmware request: {firmwareId}");

            // Checked before any device lookup, so a disabled setting rejects every caller with
            // 403, whatever their serial number.
            if (!_enabledDeviceOperations.FirmwareUpgrade)
            {
                _logger.LogWarning("Firmware download is not permitted");

                throw new EmapiResponseException(HttpStatusCode.Forbidden,
                    BaseResponse.Error("Firmware download is not permitted", 403));
            }

            // The resolved did is passed to LoadFirmwareAsync, so a request whose serial number
            // has no did is stopped here with 400 before any file is loaded.
            var did = _deviceResolver.GetDidBySerialNumber(SerialNumber);
            if (did == null)
            {
                _logger.LogWarning($"Unable to find Did of device trying to upgrade firmware");

                throw new EmapiResponseException(HttpStatusCode.BadRequest,
                    BaseResponse.Error("Unable to find Did of device trying to upgrade firmware", 400));
            }

            // The stream comes back as something still to be awaited, while the length is
            // available at once.
            var (fileStream, contentLength) = await _firmwareService.LoadFirmwareAsync(firmwareId, did);

            // Content-Length is set from the service's value, not measured from the stream.
            Response.ContentLength = contentLength;

            return File(await fileStream, "application/octet-stream", BuildFirmwareFilename());
        }

        /// <summary>
        /// Every download gets this same file name, whatever firmwareId was requested.
        /// </summary>
        private string BuildFirmwareFilename()
        {
            return "firmware.tar.gz";
        }
    }
}
