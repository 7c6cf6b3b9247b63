/*
 * Serves a device's configuration over HTTP in two ways: as a downloadable file, or as its content
 * revision wrapped in a success response. Both methods get their data from the device service,
 * keyed by agency, device and password version. The download is gated by the ConfigurationUpdate
 * flag and lets service exceptions propagate. The status call is not gated and turns failures into
 * a 500 response with a problem body.
 */
using System.Linq;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.WebAPI.Exceptions;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Net;
using System.Threading.Tasks;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG.Configuration;
using Minotor.Boundary.Validation;
using Minotor.Boundary.WebAPI.Models.EMAPI.Device;
using Minotor.Boundary.WebAPI.Mutators;
using ProblemDetails = Minotor.Boundary.WebAPI.Models.EMAPI.ProblemDetails;

namespace Minotor.Boundary.WebAPI.Services
{
    public class DeviceConfigurationProvider : IDeviceConfigurationProvider
    {
        /// <summary>
        /// Every download gets this same file name, whatever the device.
        /// </summary>
        private const string ConfigurationFilename = "config_active.xml";

        private readonly IDeviceService _deviceService;
        private readonly IDeviceMessageMutator _messageMutator;
        /// <summary>
        /// Only ConfigurationUpdate is read, and only by the download method.
        /// </summary>
        private readonly EnabledDeviceOperations _enabledDeviceOperations;
        private readonly IDeviceLogger<DeviceConfigurationProvider> _logger;

        public DeviceConfigurationProvider (
            IDeviceService deviceService,
            IDeviceMessageMutator messageMutator,
            EnabledDeviceOperations enabledDeviceOperations,
            IDeviceLogger<DeviceConfigurationProvider> logger)
        {
            _deviceService = deviceService;
            _messageMutator = messageMutator;
            _enabledDeviceOperations = enabledDeviceOperations;
            _logger = logger;
        }

        public async Task<IActionResult> DownloadDeviceConfigurationAsync(
            Guid agencyId,
            Guid deviceId,
            PasswordVersion passwordVersion)
        {
            _logger.LogDebug("Received Download Device Configuration request: deviceId = {DeviceId}, passwordVersion = {PasswordVersion}", deviceId, passwordVersion);
            // Checked before any data lookup, so a disabled operation returns 403 without touching
            // the device service.
            if (!_enabledDeviceOperations.ConfigurationUpdate)
            {
                _logger.LogWarning("Configuration download is not permitted");
                // The 403 leaves this method as a thrown exception, unlike the status method's
                // errors, which are returned as results.
                throw new EmapiResponseException(HttpStatusCode.Forbidden, new ProblemDetails
                {
                    Title = "Configuration download is not permitted"
                });
            }

            // The mutator below turns this entity into the stream that becomes the response body.
            var entity = await _deviceService.GetDeviceConfiguration(agencyId, deviceId, passwordVersion);
            // The converted stream is handed to FileStreamResult, which disposes it after the
            // response is written.
            var deviceConfigurationStream = _messageMutator.ConvertWGDeviceConfigurationToStream(entity);

            // Setting FileDownloadName makes the result send a Content-Disposition attachment
            // header with that name.
            return new FileStreamResult(deviceConfigurationStream, "application/octet-stream")
            {
                FileDownloadName = ConfigurationFilename
            };
        }

        /// <summary>
        /// Parameter order is deviceId then agencyId, unlike DownloadDeviceConfigurationAsync;
        /// callers must match by name or order.
        /// </summary>
        public async Task<IActionResult> GetDeviceConfigurationStatusAsync(
            Guid deviceId,
            Guid agencyId,
            PasswordVersion passwordVersion)
        {
            _logger.LogDebug(
                "Received Device Configuration Status request: deviceId = {DeviceId}, passwordVersion = {PasswordVersion}",
                deviceId,
                passwordVersion);

            // Unlike the download method, failures here are turned into a 500 response body
            // instead of propagating.
            try
            {
                // The service takes agency first, even though this method's own parameters put the
                // device first.
                var contentRevision =
                    await _deviceService.GetConfigurationRevisionAsync(agencyId, deviceId, passwordVersion);

                return new ObjectResult(ResponseWithData<ConfigurationStatusModel>.Success(
                    new ConfigurationStatusModel
                    {
                        ContentRevision = contentRevision
                    }))
                {
                    // The status code is set explicitly to 200 on the object result.
                    StatusCode = (int)HttpStatusCode.OK
                };
            }
            catch (ApplicationException exception)
            {
                // Blank validation messages are dropped; e.g. messages "a", "", "b" join to
                // "a\nb".
                var message = exception is ValidationException validationException
                    ? string.Join("\n", validationException.Errors.Select(e => e.Message).Where(m => !string.IsNullOrWhiteSpace(m)))
                    : exception.Message;
                // The full exception goes to debug only; the error log gets just the message.
                _logger.LogDebug(exception, null);
                // For a validation failure with messages "x" and "y", this logs "x\ny" at error
                // level.
                _logger.LogError(message);
                // Status "error" marks an ApplicationException, while other exceptions get
                // "failure" below, so a client can tell the two apart.
                return new ObjectResult(new ProblemDetails { Status = "error", Detail = message })
                {
                    StatusCode = (int)HttpStatusCode.InternalServerError
                };
            }
            catch (Exception exception)
            {
                // Here the exception object itself is logged at error level, unlike the
                // ApplicationException path.
                _logger.LogError(exception, exception.Message);
                // Detail carries the exception's own message as is.
                return new ObjectResult(new ProblemDetails
                {
                    Status = "failure",
                    Detail = exception.Message
                })
                {
                    StatusCode = (int)HttpStatusCode.InternalServerError
                };
            }
        }
    }
}
