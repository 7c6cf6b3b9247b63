/*
 * Sends a live-streaming stop message for a camera, and any listed microphones, through the shared
 * flow of WebRtcCommandProcessorBase. It adds no checks beyond the base verification.
 */
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Agent.Feed;

public class WebRtcStopCommandProcessor : WebRtcCommandProcessorBase
{
    private readonly ILogger<WebRtcStopCommandProcessor> _logger;

    public WebRtcStopCommandProcessor(IDeviceSessionRegistry deviceSessionRegistry, ILogger<WebRtcStopCommandProcessor> logger) : base(deviceSessionRegistry, logger)
    {
        _logger = logger;
    }

    protected override DeviceCommandType DeviceCommandType => DeviceCommandType.LiveStreamingStop;

    protected override async Task SendCommandAsync(ExternalAgentCommandModel command, IWebSocketSession webSocketSession)
    {
        await webSocketSession.SendMessageAsync(CreateLiveStreamingStopCommand(command));
        _logger.LogDebug("Sent LiveStreamingStop message to device " + command.Did);
    }

    private static LiveStreamingStopCommand CreateLiveStreamingStopCommand(ExternalAgentCommandModel command)
    {
        // Needs only the camera name; the base verification has already checked that WebRtc is
        // non-null.
        var data = new LiveStreamingStopData(command.WebRtc.CameraName);
        // A null or empty MicNames leaves Mics untouched on the stop data.
        if (command.WebRtc.MicNames != null && command.WebRtc.MicNames.Count > 0)
            data.Mics = command.WebRtc.MicNames;

        return new LiveStreamingStopCommand(data);
    }
}
