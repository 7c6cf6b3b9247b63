/*
 * Starts a WebSocket-based live stream on a device. ProcessWithDeviceSessionAsync requires Uri,
 * Camera and Mic on the command and turns Uri into a public streaming address through
 * IPublicUriBuilder. It then caches the callback on the session's LiveStreamingCommandController
 * and sends a LiveStreamingInitiateCommand built by CreateForVMEX. Every step is awaited inside
 * one try, so validation errors, URI building failures and send failures all end as a failure
 * response.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Exceptions;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Agent.Feed;

public class WsStreamCommandProcessor : ExternalAgentCommandProcessorWithDeviceSessionBase
{
    private readonly IPublicUriBuilder _publicUriBuilder;
    private readonly ILogger<WsStreamCommandProcessor> _logger;

    public WsStreamCommandProcessor(IDeviceSessionRegistry deviceSessionRegistry, IPublicUriBuilder publicUriBuilder, ILogger<WsStreamCommandProcessor> logger)
        : base(deviceSessionRegistry)
    {
        _publicUriBuilder = publicUriBuilder;
        _logger = logger;
    }

    protected override async Task ProcessWithDeviceSessionAsync(
        ExternalAgentCommandModel command, 
        DeviceSession deviceSession, 
        Action<ExternalAgentCommandResponseModel> onResponse)
    {
        try
        {
            // Each missing parameter throws a LiveStreamingException that names it, and the catch
            // below passes that message back in ErrorArgs. The checks stop at the first gap: for
            // example, a command lacking both Camera and Mic reports only Camera.
            if (command.Uri == null)
                throw new LiveStreamingException($"No required parameter `Uri` defined for command '{command.Type}'");

            if (command.Camera == null)
                throw new LiveStreamingException($"No required parameter `Camera` defined for command '{command.Type}'");

            if (command.Mic == null)
                throw new LiveStreamingException($"No required parameter `Mic` defined for command '{command.Type}'");

            // The URI is built before caching, so a failure here also leaves no cached callback.
            var publicServerUri = await _publicUriBuilder.BuildStreamingUriAsync(command.Uri);

            // The callback is cached only once the command is valid, just before the send, so a
            // rejected command leaves no entry in the controller.
            deviceSession.LiveStreamingCommandController.Cache(command, onResponse);

            _logger.LogInformation($"Sending WS command of type '{command.Type}' to device");
            // The device receives the built public URI as a string, not the Uri supplied in the
            // command.
            var liveStreamingInitiateCommand = LiveStreamingInitiateCommand.CreateForVMEX(publicServerUri.ToString(), command.Camera, command.Mic);
            await deviceSession.WebSocketSession.SendMessageAsync(liveStreamingInitiateCommand);
            _logger.LogInformation("Sent LiveStreamingInitiate message to device " + command.Did);
        }
        catch (Exception x)
        {
            // The log names LiveStreamingInitiate whatever command.Type holds, because this
            // processor only ever sends that message.
            _logger.LogError($"Failed to send command {DeviceCommandType.LiveStreamingInitiate} to device '{command.Did}': {x.Message}");
            onResponse(ExternalAgentCommandResponseModel.GetFailure(command.Id.Value, new ErrorModel
            {
                ErrorKey = ErrorKeyErrorSendCommandToDevice,
                ErrorArgs = new[] { x.Message }
            }));
        }
    }
}
