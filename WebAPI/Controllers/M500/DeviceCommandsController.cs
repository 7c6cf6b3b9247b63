/*
 * Exposes two GET endpoints that send a command to the device named by the route value did. One
 * endpoint maps a DeviceCommandType through the injected mutator into a command object, and the
 * other sends a new StateCaptureCommand. Both return the command service's task without awaiting
 * it.
 */
using System.Threading.Tasks;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using Minotor.Boundary.Services.WG.Test;
using Minotor.Boundary.Services.WG.Mutators;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Controllers.M500
{
    [Route("api/[controller]")]
    [ApiController]
    public class DeviceCommandsController : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        private readonly IDeviceCommandService _deviceCommandService;
        private readonly IDeviceCommandMutator _deviceCommandMutator;
        private readonly ILogger<DeviceCommandsController> _logger;

        public DeviceCommandsController(IDeviceCommandService deviceCommandService, IDeviceCommandMutator deviceCommandMutator, ILogger<DeviceCommandsController> logger)
        {
            _deviceCommandService = deviceCommandService;
            _deviceCommandMutator = deviceCommandMutator;
            _logger = logger;

        }

        [HttpGet("{did}/{commandType}")]
        public Task ExecuteAsync([FromRoute] string did, [FromRoute] DeviceCommandType commandType)
        {
            _logger.LogInformation("Received Device Command request");
            return _deviceCommandService.SendAsync(did, _deviceCommandMutator.Convert(commandType));
        }

        /// <summary>
        /// The literal stateCapture segment takes routing precedence over the {commandType}
        /// parameter, so this path reaches this action rather than the one above.
        /// </summary>
        [HttpGet("{did}/stateCapture")]
        public Task ExecuteAsync([FromRoute] string did)
        {
            _logger.LogInformation("Received State Capture request");
            return _deviceCommandService.SendAsync(did, new StateCaptureCommand());
        }
    }
}
