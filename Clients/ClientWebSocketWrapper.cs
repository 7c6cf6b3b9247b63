/*
 * Pass-through from IClientWebSocket to one ClientWebSocket, so code that sends and receives grid
 * frames can be given another implementation. Each member forwards straight to the wrapped socket.
 * Request headers must be set before ConnectAsync, since ClientWebSocket rejects option changes
 * once connecting has started.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Minotor.Boundary.Clients
{
    public class ClientWebSocketWrapper : IClientWebSocket
    {
        /// <summary>
        /// One socket per wrapper; a ClientWebSocket cannot connect again after it has been used,
        /// so a new connection needs a new wrapper.
        /// </summary>
        private readonly ClientWebSocket _clientWebSocket = new ClientWebSocket();

        public WebSocketState State => _clientWebSocket.State;

        public void SetRequestHeader(string name, string value) => _clientWebSocket.Options.SetRequestHeader(name, value);

        public Task ConnectAsync(Uri uri, CancellationToken cancellationToken) => _clientWebSocket.ConnectAsync(uri, cancellationToken);

        public Task CloseAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken)
            => _clientWebSocket.CloseAsync(closeStatus, statusDescription, cancellationToken);

        public Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken)
            => _clientWebSocket.ReceiveAsync(buffer, cancellationToken);

        public Task SendAsync(ArraySegment<byte> buffer, WebSocketMessageType messageType, bool endOfMessage, CancellationToken cancellationToken)
            => _clientWebSocket.SendAsync(buffer, messageType, endOfMessage, cancellationToken);

        public void Dispose() => _clientWebSocket.Dispose();
    }
}
