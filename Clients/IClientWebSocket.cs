/*
 * Client WebSocket operations with the same signatures as ClientWebSocket, so a real socket can be
 * wrapped or another implementation used in its place. Senders check State before sending, as the
 * keep-alive handler does; disposal belongs to the contract.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Minotor.Boundary.Clients
{
    public interface IClientWebSocket : IDisposable
    {
        WebSocketState State { get; }

        void SetRequestHeader(string name, string value);

        Task ConnectAsync(Uri uri, CancellationToken cancellationToken);

        Task CloseAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken);

        Task<WebSocketReceiveResult> ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken);

        Task SendAsync(ArraySegment<byte> buffer, WebSocketMessageType messageType, bool endOfMessage, CancellationToken cancellationToken);
    }
}
