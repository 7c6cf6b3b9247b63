/*
 * Asks a device for its Ratf intervals. The callback is cached on the session's
 * RatfIntervalsCommandController, and then an argument-free RatfIntervalsCommand is sent over the
 * WebSocket session.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Agent.Feed;

public class RatfIntervalsCommandProcessor : ExternalAgentCommandProcessorWithDeviceSessionBase
{
    private readonly ILogger<RatfIntervalsCommandProcessor> _logger;

    public RatfIntervalsCommandProcessor(IDeviceSessionRegistry deviceSessionRegistry, ILogger<RatfIntervalsCommandProcessor> logger) : base(deviceSessionRegistry)
    {
        _logger = logger;
    }

    /// <summary>
    /// Used only to name the command in the error log.
    /// </summary>
    protected DeviceCommandType DeviceCommandType => DeviceCommandType.RatfIntervals;

    protected override Task ProcessWithDeviceSessionAsync(ExternalAgentCommandModel command, DeviceSession deviceSession, Action<ExternalAgentCommandResponseModel> onResponse)
    {
        // The callback is cached before the try, so it is registered whatever happens to the send.
        deviceSession.RatfIntervalsCommandController.Cache(command, onResponse);

        try
        {
            _logger.LogInformation($"Sending command of type '{command.Type}' to device");
            // The send task is returned, not awaited. This catch therefore sees only exceptions
            // thrown before SendCommandAsync first yields; later failures reach the caller through
            // the returned task.
            return SendCommandAsync(command, deviceSession.WebSocketSession);
        }
        catch (Exception x)
        {
            _logger.LogError($"Failed to send command {DeviceCommandType} to device '{command.Did}': {x.Message}");
            onResponse(ExternalAgentCommandResponseModel.GetFailure(command.Id.Value, new ErrorModel
            {
                ErrorKey = ErrorKeyErrorSendCommandToDevice,
                ErrorArgs = new[] { x.Message }
            }));

            return Task.CompletedTask;
        }
    }

    protected async Task SendCommandAsync(ExternalAgentCommandModel command, IWebSocketSession webSocketSession)
    {
        // The message carries no data; command is used only for the log line.
        await webSocketSession.SendMessageAsync(new RatfIntervalsCommand());
        _logger.LogInformation("Sent Ratf Intervals message to device " + command.Did);
    }
}
