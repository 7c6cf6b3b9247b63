using Minotor.Boundary.Serialization;
using Minotor.Boundary.WG.MessageHandlers;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Factory class that provides methods for instantiation of message handling classes
    /// </summary>
    public class DeviceMessageHandlerFactory
    {
        private readonly IJsonSerializer _jsonSerializer;
        private readonly ILoggerFactory _loggerFactory;

        public DeviceMessageHandlerFactory(IJsonSerializer jsonSerializer, ILoggerFactory loggerFactory)
        {
            _jsonSerializer = jsonSerializer;
            _loggerFactory = loggerFactory;
        }

        /// <summary>
        /// Creates specified handler for device message and device session is bound to
        /// </summary>
        /// <param name="messageType">Message type</param>
        /// <param name="webSocketSession">WebSocket session</param>
        /// <returns>Device message handler</returns>
        public virtual IDeviceMessageHandler? Create(MessageType messageType, IWebSocketSession webSocketSession)
        {
            // Every other message type (a second check-in too) ends in the poll loop's "unable to
            // handle" log.
            return messageType switch
            {
                MessageType.LiveStreamingInitiated => new LiveStreamingInitiatedHandler(_jsonSerializer, _loggerFactory.CreateLogger<LiveStreamingInitiatedHandler>()),
                MessageType.LiveStreamingSdpOffer => new LiveStreamingSdpOfferHandler(_jsonSerializer, _loggerFactory.CreateLogger<LiveStreamingSdpOfferHandler>()),
                MessageType.LiveStreamingError => new LiveStreamingErrorHandler(_jsonSerializer, _loggerFactory.CreateLogger<LiveStreamingErrorHandler>()),
                MessageType.LiveStreamingStopped => new LiveStreamingStoppedHandler(_jsonSerializer, _loggerFactory.CreateLogger<LiveStreamingStoppedHandler>()),
                MessageType.RatfCreate => new RatfCreateMessageHandler(_jsonSerializer, _loggerFactory.CreateLogger<RatfCreateMessageHandler>()),
                MessageType.RatfIntervals => new RatfIntervalsMessageHandler(_jsonSerializer, _loggerFactory.CreateLogger<RatfIntervalsMessageHandler>()),
                _ => null
            };
        }

        /// <summary>
        /// Creates and returns ping/pong handler instance
        /// </summary>
        /// <param name="deviceSession">Device session</param>
        /// <param name="keepAliveTimeoutMs">Time the device has to answer a ping, in milliseconds</param>
        /// <returns>Instance of type IPingPongHandler</returns>
        public virtual IPingPongHandler CreatePingPongHandler(DeviceSession deviceSession, int keepAliveTimeoutMs)
        {
            // Each call builds a new handler; pinging starts with its StartAsync.
            return new PingPongHandler(deviceSession.WebSocketSession, _loggerFactory.CreateLogger<PingPongHandler>(), keepAliveTimeoutMs);
        }
    }
}
