/*
 * Handles the device's notice that live streaming has started, using the base pipeline alone.
 * ToWebRtc is not overridden, so the controller receives a null WebRTC response.
 */
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG.MessageHandlers
{
    public class LiveStreamingInitiatedHandler: LiveStreamingMessageHandlerBase<LiveStreamingInitiatedMessage, BaseLiveStreamingData>
    {
        public LiveStreamingInitiatedHandler(IJsonSerializer jsonSerializer, ILogger<LiveStreamingInitiatedHandler> logger) : base(jsonSerializer, logger)
        {
        }
    }
}
