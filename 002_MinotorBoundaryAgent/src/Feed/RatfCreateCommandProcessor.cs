using System;
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Agent.Feed;

/// <summary>
/// Relays a RATF create request carrying a start and end time to the device over its websocket
/// session, reporting send failures back through the response callback.
/// </summary>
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
        // The callback is cached before sending, so even the failure path below leaves an entry in
        // the controller that the device reply can complete.
        deviceSession.RatfCreateCommandController.Cache(command, onResponse);

        try
        {
            _logger.LogInformation($"Sending command of type '{command.Type}' to device");

            // A missing time range and a missing websocket session both end in the same exception,
            // so its message names the time range in either case.
            if (command.RatfCreate != null && deviceSession.WebSocketSession != null)
            {
                await deviceSession.WebSocketSession.SendMessageAsync(new RatfCreateCommand(command.RatfCreate.Start, command.RatfCreate.End));
                _logger.LogInformation("Sent Ratf Create message to device " + command.Did);
            }
            else
                throw new Exception("Ratf start and end times required");
        }
        catch (Exception x)
        {
            _logger.LogError($"Failed to send command {DeviceCommandType.RatfCreate} to device '{command.Did}': {x.Message}");
            // The failure is reported through the callback instead of being rethrown, so the
            // caller sees a completed task either way.
            onResponse(ExternalAgentCommandResponseModel.GetFailure(command.Id.Value, new ErrorModel
            {
                ErrorKey = ErrorKeyErrorSendCommandToDevice,
                ErrorArgs = new[] { x.Message }
            }));
        }
    }
}
