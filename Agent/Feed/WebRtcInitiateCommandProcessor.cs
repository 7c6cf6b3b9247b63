/*
 * Sends a live-streaming initiate message for one camera and, optionally, its microphones.
 * Validation, caching and error handling come from WebRtcCommandProcessorBase, which calls
 * SendCommandAsync only after VerifyAgentCommand has passed.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Agent.Feed;

public class WebRtcInitiateCommandProcessor : WebRtcCommandProcessorBase
{
    /// <summary>
    /// Kept separately because the base class logger field is private.
    /// </summary>
    private readonly ILogger<WebRtcInitiateCommandProcessor> _logger;

    public WebRtcInitiateCommandProcessor(IDeviceSessionRegistry deviceSessionRegistry, ILogger<WebRtcInitiateCommandProcessor> logger) : base(deviceSessionRegistry, logger)
    {
        _logger = logger;
    }

    protected override DeviceCommandType DeviceCommandType => DeviceCommandType.LiveStreamingInitiate;

    protected override async Task SendCommandAsync(ExternalAgentCommandModel command, IWebSocketSession webSocketSession)
    {
        await webSocketSession.SendMessageAsync(CreateLiveStreamingInitiateCommand(command));
        _logger.LogDebug("Sent LiveStreamingInitiate message to device " + command.Did);
    }

    private static LiveStreamingInitiateCommand CreateLiveStreamingInitiateCommand(ExternalAgentCommandModel command)
    {
        var data = new LiveStreamingInitiateData(command.WebRtc.CameraName);
        // WebRtc is non-null here because base verification rejects commands without it. Only a
        // mic list with at least one name is copied onto the data; a null or empty list leaves
        // Mics untouched.
        if (command.WebRtc.MicNames != null && command.WebRtc.MicNames.Count > 0)
            data.Mics = command.WebRtc.MicNames;

        return new LiveStreamingInitiateCommand(data);
    }
}
