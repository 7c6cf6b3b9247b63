/*
 * Sends a Ratf create request with a start and end time to a device over its WebSocket session.
 * ProcessWithDeviceSessionAsync checks that the command carries a RatfCreate range and that the
 * session has a socket. It then caches the callback on the session's RatfCreateCommandController
 * and awaits the send. Any exception along the way becomes a failure response instead of
 * propagating.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Agent.Feed;

public class RatfCreateCommandProcessor : ExternalAgentCommandProcessorWithDeviceSessionBase
{
    private readonly ILogger<RatfCreateCommandProcessor> _logger;

    public RatfCreateCommandProcessor(
        IDeviceSessionRegistry deviceSessionRegistry,
        ILogger<RatfCreateCommandProcessor> logger) : base(deviceSessionRegistry)
    {
        _logger = logger;
    }

    protected override async Task ProcessWithDeviceSessionAsync(
        ExternalAgentCommandModel command,
        DeviceSession deviceSession,
        Action<ExternalAgentCommandResponseModel> onResponse)
    {
        try
        {
            _logger.LogInformation($"Sending command of type '{command.Type}' to device");

            // A missing range and a missing socket both take the else branch, so either one is
            // reported with the same message in ErrorArgs.
            if (command.RatfCreate != null && deviceSession.WebSocketSession != null)
            {
                // Cached just before the send, so a command without a time range leaves no entry
                // in the controller; the device reply completes it.
                deviceSession.RatfCreateCommandController.Cache(command, onResponse);
                // The send is awaited inside the try, so a failed send is also caught and answered
                // as a failure.
                await deviceSession.WebSocketSession.SendMessageAsync(new RatfCreateCommand(command.RatfCreate.Start, command.RatfCreate.End));
                _logger.LogInformation("Sent Ratf Create message to device " + command.Did);
            }
            else
                throw new Exception("Ratf start and end times required");
        }
        catch (Exception x)
        {
            _logger.LogError($"Failed to send command {DeviceCommandType.RatfCreate} to device '{command.Did}': {x.Message}");
            onResponse(ExternalAgentCommandResponseModel.GetFailure(command.Id.Value, new ErrorModel
            {
                ErrorKey = ErrorKeyErrorSendCommandToDevice,
                ErrorArgs = new[] { x.Message }
            }));
        }
    }
}
