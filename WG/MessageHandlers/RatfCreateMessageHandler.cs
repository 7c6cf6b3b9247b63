/*
 * Completes a session's pending RATF create command from the device's reply. The handler receives
 * the typed message and passes either the REID or a failure to the session's create controller.
 */
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG.MessageHandlers
{
    public class RatfCreateMessageHandler : GenericMessageHandlerBase<RatfCreateMessage>
    {
        private readonly ILogger<RatfCreateMessageHandler> _logger;

        public RatfCreateMessageHandler(IJsonSerializer jsonSerializer, ILogger<RatfCreateMessageHandler> logger) : base(jsonSerializer)
        {
            _logger = logger;
        }

        /// <summary>
        /// Data may be null; the null-conditional check then sends the reply down the failure
        /// branch.
        /// </summary>
        protected override Task HandleAsync(RatfCreateMessage message, DeviceSession deviceSession)
        {
            _logger.LogDebug($"Handling device RATF create message for agency '{message.AgencyId}' and device '{message.DeviceId}'...");

            // Anything but a successful reply with a REID answers the pending command as a failure.
            if (message.Data?.Status == DeviceResponseStatus.Success && message.Data.Reid != null)
                deviceSession.RatfCreateCommandController.Process(new ExternalAgentRatfCommandResponseModel(null, message.Data.Reid));
            else
                deviceSession.RatfCreateCommandController.Process(null);

            // All the work is synchronous, so a completed task is returned.
            return Task.CompletedTask;
        }
    }
}
