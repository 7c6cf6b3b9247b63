/*
 * Shared flow for WebRTC live-streaming commands. ProcessWithDeviceSessionAsync validates the
 * command with the overridable VerifyAgentCommand and caches the callback on the session's
 * LiveStreamingCommandController. It then hands the send to the subclass's SendCommandAsync;
 * DeviceCommandType only names the command in error logs. Any exception raised before the send
 * task is returned becomes a failure response through onResponse.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Exceptions;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Agent.Feed;

public abstract class WebRtcCommandProcessorBase : ExternalAgentCommandProcessorWithDeviceSessionBase
{
    private readonly ILogger<WebRtcCommandProcessorBase> _logger;

    protected abstract DeviceCommandType DeviceCommandType { get; }

    protected WebRtcCommandProcessorBase(IDeviceSessionRegistry deviceSessionRegistry, ILogger<WebRtcCommandProcessorBase> logger) : base(deviceSessionRegistry)
    {
        _logger = logger;
    }

    protected override Task ProcessWithDeviceSessionAsync(ExternalAgentCommandModel command, DeviceSession deviceSession, Action<ExternalAgentCommandResponseModel> onResponse)
    {
        try
        {
            VerifyAgentCommand(command);
            // Verification runs first, so a rejected command never gets a cached callback.
            deviceSession.LiveStreamingCommandController.Cache(command, onResponse);

            _logger.LogInformation($"Sending WebRTC command of type '{command.Type}' to device '{deviceSession.Did}' camera '{command.WebRtc.CameraName}'");
            // The task is returned unawaited. An exception thrown after the subclass send first
            // yields is not caught here; it surfaces through the returned task instead.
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

    protected abstract Task SendCommandAsync(ExternalAgentCommandModel command, IWebSocketSession webSocketSession);

    /// <summary>
    /// The base checks require the command, its WebRtc block and a non-empty camera name. An
    /// override can call this first and then add its own checks, as the SDP answer processor does.
    /// </summary>
    protected virtual void VerifyAgentCommand(ExternalAgentCommandModel command)
    {
        if (command == null)
            throw new LiveStreamingException("No data");

        if (command.WebRtc == null)
            throw new LiveStreamingException("WebRTC data missing from command");

        if (string.IsNullOrEmpty(command.WebRtc.CameraName))
            throw new LiveStreamingException("Camera name missing from command");
    }
}
