/*
 * Wraps one WebSocket for exchanging device messages as JSON text. Receiving gathers frames into a
 * whole message, decodes it as UTF-8 and deserializes it. Sending serializes a command, encodes it
 * as UTF-8 and writes it as a single binary frame. A close frame during a receive, or a close
 * status before a send, becomes a WebSocketException. A semaphore lets only one send run at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG
{
    public class WebSocketSession : IWebSocketSession
    {
        /// <summary>
        /// Receive buffer size in bytes; a message larger than this arrives over several
        /// ReceiveAsync calls, which are joined together.
        /// </summary>
        public const int DefaultBufferSize = 4096;

        private readonly int _bufferSize;
        private readonly WebSocket _webSocket;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly ILogger<WebSocketSession> _logger;
        private readonly SemaphoreSlim _sendLock = new SemaphoreSlim(1, 1);

        public WebSocketSession(WebSocket webSocket, IJsonSerializer jsonSerializer, ILogger<WebSocketSession> logger, int bufferSize = DefaultBufferSize)
        {
            _webSocket = webSocket;
            _jsonSerializer = jsonSerializer;
            _logger = logger;
            _bufferSize = bufferSize;
        }

        public WebSocketState State => _webSocket.State;

        public async Task<byte[]> ReceiveDataAsync(CancellationToken cancellationToken)
        {
            _logger.LogDebug("Awaiting WebSocket data...");
            var data = new List<byte>();
            // The same buffer is reused for every fragment, so its bytes are copied out before the
            // next receive overwrites them.
            var buffer = new ArraySegment<byte>(new byte[_bufferSize]);
            WebSocketReceiveResult response;
            do
            {
                response = await _webSocket.ReceiveAsync(buffer, cancellationToken);

                // A close frame ends the receive with an exception instead of returning partial
                // data, and any bytes gathered so far are discarded.
                if (response.MessageType == WebSocketMessageType.Close || response.CloseStatus != null)
                {
                    var closeStatus = response.CloseStatus?.ToString() ?? "n/a";
                    var closeDescription = response.CloseStatusDescription ?? "n/a";
                    _logger.LogWarning($"WebSocket has been closed, data polling is terminated. Close status: {closeStatus}, description: {closeDescription}");
                    throw new WebSocketException(WebSocketError.ConnectionClosedPrematurely);
                }
                if (buffer.Array != null)
                {
                    // Only the first response.Count bytes are valid; for example, a 6000-byte
                    // message with the default 4096-byte buffer may arrive as 4096 bytes and then
                    // 1904 bytes.
                    data.AddRange(buffer.Array.Take(response.Count));
                }
            } while (response.EndOfMessage == false);

            _logger.LogDebug($"WebSocket received data: size={data.Count}");

            return data.ToArray();
        }

        public async Task SendDataAsync(byte[] data, CancellationToken cancellationToken)
        {
            // This check runs before the lock is taken and is not repeated after the wait.
            if (_webSocket.CloseStatus.HasValue)
            {
                _logger.LogError($"WebSocket is in close state, data send is aborted: {_webSocket.CloseStatus} ({_webSocket.CloseStatusDescription})");
                throw new WebSocketException(WebSocketError.ConnectionClosedPrematurely);
            }

            // One send at a time: ping-pong, agent commands and debug commands share the socket.
            await _sendLock.WaitAsync(cancellationToken);
            try
            {
                // Text from SendTextAsync is also sent as one binary frame marked EndOfMessage.
                await _webSocket.SendAsync(
                    new ArraySegment<byte>(data),
                    WebSocketMessageType.Binary,
                    WebSocketMessageFlags.EndOfMessage,
                    cancellationToken
                );
            }
            finally
            {
                // Released in finally so that a failed send does not block the sends that follow.
                _sendLock.Release();
            }
        }

        public async Task<string> ReceiveTextAsync(CancellationToken cancellationToken)
        {
            var data = await ReceiveDataAsync(cancellationToken);
            // Decoding waits until the whole message is gathered, so a multi-byte UTF-8 character
            // split across frames still decodes correctly.
            return Encoding.UTF8.GetString(data);
        }

        public async Task SendTextAsync(string value, CancellationToken cancellationToken)
            => await SendDataAsync(Encoding.UTF8.GetBytes(value), cancellationToken);

        public async Task<T> ReceiveMessageAsync<T>(CancellationToken cancellationToken) where T : BaseDeviceMessage
        {
            var value = await ReceiveTextAsync(cancellationToken);
            // Returned as is; no null check is made here, unlike in GenericMessageHandlerBase.
            return _jsonSerializer.Deserialize<T>(value);
        }

        public async Task SendMessageAsync<TData>(DeviceCommandMessage<TData> message, CancellationToken cancellationToken) where TData : DeviceCommandData
        {
            var value = _jsonSerializer.Serialize(message);
            await SendTextAsync(value, cancellationToken);
        }

        public async Task CloseAsync(WebSocketCloseStatus closeStatus = WebSocketCloseStatus.NormalClosure) 
            => await _webSocket.CloseAsync(closeStatus, "Requested to close device session", CancellationToken.None);

        public void Dispose()
        {
            _webSocket.Dispose();
        }
    }
}
