/*
 * Exposes GET api/connection-info. The handler fetches the connection info bytes from the agent
 * client and returns them unchanged as an application/json body, without parsing or reshaping them
 * here.
 */
using Minotor.Boundary.Agent;
using Minotor.Boundary.Serialization;
using Microsoft.AspNetCore.Mvc;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI
{
    [Route("api/connection-info")]
    [ApiController]
    public class ConnectionInfoController : ControllerBase
    {
        private readonly ILogger<ConnectionInfoController> _logger;
        private readonly IAgentClient _agentClient;
        
        public ConnectionInfoController(IJsonSerializer jsonSerializer, ILogger<ConnectionInfoController> logger, IAgentClient  agentClient)
            : base(jsonSerializer)
        {
            _logger = logger;
            _agentClient = agentClient;
        }

        [HttpGet]
        public async Task<FileContentResult> GetConnectionInfoAsync()
        {
            _logger.LogDebug("Received request for connection info");
            var response = await _agentClient.GetConnectionInfoAsync();
            // The content type is asserted, not checked; whatever the agent returns is sent as is.
            return File(response, "application/json");
        }
    }
}
