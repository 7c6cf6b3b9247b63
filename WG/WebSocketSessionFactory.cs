/*
 * Creates a WebSocketSession for each socket, sharing one serializer and one logger across
 * sessions and using the default 4096-byte buffer.
 */
using System.Net.WebSockets;
using Minotor.Boundary.Serialization;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG
{
    public class WebSocketSessionFactory
    {
        private readonly IJsonSerializer _jsonSerializer;
        private readonly ILogger<WebSocketSession> _webSocketSessionLogger;

        public WebSocketSessionFactory(IJsonSerializer jsonSerializer, ILogger<WebSocketSession> webSocketSessionLogger)
        {
            _jsonSerializer = jsonSerializer;
            _webSocketSessionLogger = webSocketSessionLogger;
        }

        /// <summary>
        /// Virtual, so a derived factory can return another IWebSocketSession implementation.
        /// </summary>
        public virtual IWebSocketSession Create(WebSocket webSocket)
            => new WebSocketSession(webSocket, _jsonSerializer, _webSocketSessionLogger);
    }
}
