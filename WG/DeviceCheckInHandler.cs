using Minotor.Boundary.WG.Messages;
using System;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Validation;
using Minotor.Boundary.WG.Mutators;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Hander of all messages that can be received by WG device:
    /// 1) CheckInDeviceMessage
    /// </summary>
    public class DeviceCheckInHandler : IWebSocketHandler
    {
        private readonly WebSocketSessionFactory _webSocketSessionFactory;
        private readonly IDeviceSessionRegistry _deviceSessionRegistry;
        private readonly IMessagePollController _messagePollController;
        private readonly IValidator<CheckInDeviceMessage> _checkInDeviceMessageValidator;
        private readonly IDeviceMessageMutator _deviceMessageMutator;
        private readonly IAssignmentInfoResolver _assignmentInfoResolver;
        private readonly IDeviceSessionFailureHandler _deviceSessionFailureHandler;
        private readonly IHostApplicationLifetime _applicationLifetime;
        private readonly IDeviceLogger<DeviceCheckInHandler> _logger;

        public DeviceCheckInHandler(
            WebSocketSessionFactory webSocketSessionFactory,
            IDeviceSessionRegistry deviceSessionRegistry,
            IMessagePollController messagePollController,
            IValidator<CheckInDeviceMessage> checkInDeviceMessageValidator, 
            IDeviceMessageMutator deviceMessageMutator,
            IAssignmentInfoResolver assignmentInfoResolver,
            IDeviceSessionFailureHandler deviceSessionFailureHandler,
            IHostApplicationLifetime applicationLifetime,
            IDeviceLogger<DeviceCheckInHandler> logger)
        {
            _webSocketSessionFactory = webSocketSessionFactory;
            _deviceSessionRegistry = deviceSessionRegistry;
            _messagePollController = messagePollController;
            _checkInDeviceMessageValidator = checkInDeviceMessageValidator;
            _deviceMessageMutator = deviceMessageMutator;
            _assignmentInfoResolver = assignmentInfoResolver;
            _deviceSessionFailureHandler = deviceSessionFailureHandler;
            _applicationLifetime = applicationLifetime;
            _logger = logger;
        }

        /// <summary>
        /// Main device check-in handler method that inspects and validates one and only Device Check-in message received by WebSocket.
        /// After successful handling of incoming message, starts polling loop that waits for incoming device messages.
        /// </summary>
        /// <param name="webSocket">WebSocket that was used to send Device Check-in message</param>
        /// <returns>Async task</returns>
        /// <exception cref="ApplicationException">Thrown when no Device Check-in message received or no active device session registered</exception>
        public async Task HandleAsync(WebSocket webSocket)
        {
            // The factory wraps the raw socket; the same wrapper is later stored on the device
            // session and used by the poll loop.
            var webSocketSession = _webSocketSessionFactory.Create(webSocket);
            // A null result means the first frame was not a readable check-in message; nothing has
            // been registered or changed at this point.
            CheckInDeviceMessage message = await webSocketSession.ReceiveMessageAsync<CheckInDeviceMessage>();
            if (message == null)
                throw new ApplicationException("No Device Check-in message received but unknown data");
            await _checkInDeviceMessageValidator.ValidateAsync(message);
            DeviceSession deviceSession = _deviceSessionRegistry.GetDeviceSessionByDeviceId(message.DeviceId);
            // Check-in only updates a session registered earlier; it never creates one.
            if (deviceSession == null)
                throw new ApplicationException("No active device session registered");
            try
            {
                deviceSession.AvailableForCheckout = message.AvailableForCheckout;
                deviceSession.SessionCapabilities = message.SessionCapabilities?
                    .Select(_deviceMessageMutator.ParseSessionCapability)
                    .ToList() ?? new List<SessionCapability>();
                deviceSession.Location = message.Location;
                deviceSession.WebSocketSession = webSocketSession;
                var assignmentInfo = deviceSession.Device.AssignmentInfo;
                deviceSession.RoamingProfiles = assignmentInfo != null
                    ? await _assignmentInfoResolver.FindRoamingProfilesAsync(assignmentInfo)
                    : null;
                // Fields are set before UpdateAsync so update listeners see the new capabilities and
                // socket; UpdateAsync throws if the session was removed meanwhile.
                await _deviceSessionRegistry.UpdateAsync(deviceSession);
                _logger.LogInformation("Successfully updated device session with check-in details");
                // Awaiting the poll loop keeps this handler running for the whole life of the
                // connection.
                await _messagePollController.PollAsync(deviceSession, _applicationLifetime.ApplicationStopping);
            }
            finally
            {
                // A device that disconnects cleanly is unregistered too; the handler does nothing
                // when the poll loop has already handled the failure.
                await _deviceSessionFailureHandler.HandleAsync(deviceSession);
            }
        }
    }
}
