using Minotor.Boundary.M500.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.M500
{
    /// <summary>
    /// Factory class that provides methods for instantiation of message handling classes
    /// </summary>
    public class DeviceMessageHandlerFactory
    {
        private readonly ILogger<PingPongHandler> _pingPongHandlerLogger;

        public DeviceMessageHandlerFactory(ILogger<PingPongHandler> pingPongHandlerLogger)
        {
            _pingPongHandlerLogger = pingPongHandlerLogger;
        }

        /// <summary>
        /// Creates specified handler for device message and device session is bound to
        /// </summary>
        /// <param name="messageType">Message type</param>
        /// <param name="webSocketSession">WebSocket session</param>
        /// <returns>Device message handler</returns>
        public virtual IDeviceMessageHandler? Create(MessageType messageType, IWebSocketSession webSocketSession)
        {
            // Only ping/pong frames have a handler here, so every other message type ends in the
            // poll loop's "unable to handle" log.
            return null;
        }

        /// <summary>
        /// Creates and returns ping/pong handler instance
        /// </summary>
        /// <param name="webSocketSession">WebSocket session</param>
        /// <returns>Instance of type IPingPongHandler</returns>
        public virtual IPingPongHandler CreatePingPongHandler(IWebSocketSession webSocketSession)
        {
            // Each call builds a new handler, and its constructor sends the first ping at once.
            return new PingPongHandler(webSocketSession, _pingPongHandlerLogger);
        }
    }
}
