/*
 * Relays connection information from the agent client to callers of GET api/connection-info, API
 * version 1.0.
 */
using Minotor.Boundary.Agent;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WebAPI.Controllers.EMAPI.Base;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.V1
{
    [ApiController]
    [Route("api/connection-info")]
    [ApiVersion("1.0")]
    public class ConnectionInfoController : Base.ControllerBase
    {
        private readonly ILogger<ConnectionInfoController> _logger;
        private readonly IAgentClient _agentClient;

        public ConnectionInfoController(
            IJsonSerializer jsonSerializer,
            ILogger<ConnectionInfoController> logger,
            IAgentClient agentClient) : base(jsonSerializer)
        {
            _logger = logger;
            _agentClient = agentClient;
        }

        [HttpGet]
        public async Task<FileContentResult> GetConnectionInfoAsync()
        {
            _logger.LogDebug("Received request for connection info");

            var agentConnectionInfo = await _agentClient.GetConnectionInfoAsync();
            // The agent's bytes are passed through without parsing and labelled as JSON; no
            // filename is given, so this is not sent as a download attachment.
            return File(agentConnectionInfo, "application/json");
        }
    }
}
