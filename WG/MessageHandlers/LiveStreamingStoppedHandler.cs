/*
 * Handles the device's live-streaming-stopped message. It adds no behaviour of its own and only
 * fixes the message and data types for the live-streaming base.
 */
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG.MessageHandlers
{
    public class LiveStreamingStoppedHandler: LiveStreamingMessageHandlerBase<LiveStreamingStoppedMessage, BaseLiveStreamingData>
    {
        public LiveStreamingStoppedHandler(IJsonSerializer jsonSerializer, ILogger<LiveStreamingStoppedHandler> logger) : base(jsonSerializer, logger)
        {
        }
    }
}
