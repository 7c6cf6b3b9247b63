/*
 * Sends a live-streaming SDP answer for a camera to the device. It uses the shared validate, cache
 * and send flow of WebRtcCommandProcessorBase, with one extra check that the answer is present.
 */
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Exceptions;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Agent.Feed;

public class WebRtcSdpAnswerCommandProcessor : WebRtcCommandProcessorBase
{
    private readonly ILogger<WebRtcSdpAnswerCommandProcessor> _logger;

    public WebRtcSdpAnswerCommandProcessor(IDeviceSessionRegistry deviceSessionRegistry, ILogger<WebRtcSdpAnswerCommandProcessor> logger) : base(deviceSessionRegistry, logger)
    {
        _logger = logger;
    }

    protected override DeviceCommandType DeviceCommandType => DeviceCommandType.LiveStreamingSdpAnswer;

    protected override async Task SendCommandAsync(ExternalAgentCommandModel command, IWebSocketSession webSocketSession)
    {
        await webSocketSession.SendMessageAsync(CreateLiveStreamingSdpAnswerCommand(command));
        _logger.LogDebug("Sent LiveStreamingSdpAnswer message to device " + command.Did);
    }

    protected override void VerifyAgentCommand(ExternalAgentCommandModel command)
    {
        // The base checks run first, so command.WebRtc is known to be non-null before SdpAnswer is
        // read.
        base.VerifyAgentCommand(command);

        // Only null is rejected here. A failure at this point still happens before the callback is
        // cached.
        if (command.WebRtc.SdpAnswer == null)
            throw new LiveStreamingException("SDP Answer undefined");
    }

    private static LiveStreamingSdpAnswerCommand CreateLiveStreamingSdpAnswerCommand(ExternalAgentCommandModel command)
    {
        var data = new LiveStreamingSdpAnswerData(command.WebRtc.CameraName, command.WebRtc.SdpAnswer);
        // As in the initiate processor, mics are attached only when the list has at least one
        // name.
        if (command.WebRtc.MicNames != null && command.WebRtc.MicNames.Count > 0)
            data.Mics = command.WebRtc.MicNames;

        return new LiveStreamingSdpAnswerCommand(data);
    }
}
