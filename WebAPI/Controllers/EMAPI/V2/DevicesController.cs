using Minotor.Boundary.Domain;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WebAPI.Attributes;
using Minotor.Boundary.WebAPI.Controllers.EMAPI.Base;
using Minotor.Boundary.WebAPI.Services;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Net;
using System.Threading.Tasks;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.WG.Exceptions;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.V2
{
    [ApiController]
    [Route("api/[controller]")]
    [ApiVersion("2.0")]
    public class DevicesController : Base.ControllerBase
    {
        private readonly IDeviceConfigurationProvider _deviceConfigurationProvider;
        private readonly IDeviceLogger<DevicesController> _logger;

        public DevicesController(
            IDeviceConfigurationProvider deviceConfigurationProvider,
            IJsonSerializer jsonSerializer,
            IDeviceLogger<DevicesController> logger) : base(jsonSerializer)
        {
            _deviceConfigurationProvider = deviceConfigurationProvider;
            _logger = logger;
        }

        /// <summary>
        /// Downloads an EM device configuration.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <returns>A stream with the device configuration.</returns>
        [WGRegisteredDevice]
        [HttpGet("{deviceId}/configuration")]
        public async Task<IActionResult> DownloadDeviceConfigurationAsync([FromRoute] Guid deviceId)
        {
            // Only the not-allowed case is turned into a response; any other exception goes to the
            // global error handler.
            try
            {
                return await _deviceConfigurationProvider.DownloadDeviceConfigurationAsync(AgencyId, deviceId, PasswordVersion.V2);
            }
            catch (ConfigurationDownloadNotAllowedException e)
            {
                // Logged as a warning because a refused download is an expected device state, not
                // a server fault.
                _logger.LogWarning(e.Message);
                // The exception message is returned to the device as a 400 body.
                return BuildErrorObjectResult(e.Message, HttpStatusCode.BadRequest);
            }
        }

        /// <summary>
        /// Gets a flag indicating whether there is a configuration pending to be downloaded to a device.
        /// </summary>
        /// <param name="deviceId">
        /// The device id.
        /// </param>
        /// <returns>
        /// A result with the configuration status information.
        /// </returns>
        [WGRegisteredDevice]
        [HttpGet("{deviceId}/configstatus")]
        public async Task<IActionResult> GetDeviceConfigurationStatusAsync([FromRoute] Guid deviceId)
        {
            // Note the argument order here is device id before agency id, unlike the download
            // call.
            return await _deviceConfigurationProvider.GetDeviceConfigurationStatusAsync(deviceId, AgencyId, PasswordVersion.V2);
        }
    }
}
