/*
 * Replies to a grid keep-alive with a keep-alive of its own on the same socket, ignoring the
 * incoming body. A send is attempted only while the socket is open, and any failure is logged as a
 * warning rather than thrown, so a failed reply does not reach the caller.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Minotor.Boundary.Clients.Messages;

namespace Minotor.Boundary.Clients
{
    /// <summary>
    /// Answers the server's MKEEP_ALIVE with an MKEEP_ALIVE frame carrying {}.
    /// </summary>
    public class KeepAliveMessageHandler : IGridMessageHandler
    {
        private readonly IClientWebSocket _clientWebSocket;
        private readonly IMessageConverter _messageConverter;
        private readonly ILogger _logger;

        public KeepAliveMessageHandler(IClientWebSocket clientWebSocket, IMessageConverter messageConverter, ILogger logger)
        {
            _clientWebSocket = clientWebSocket;
            _messageConverter = messageConverter;
            _logger = logger;
        }

        public async Task HandleAsync(string messageContent)
        {
            // A socket that is not open would throw on send, so the reply is skipped without
            // logging.
            if (_clientWebSocket.State != WebSocketState.Open)
            {
                return;
            }

            try
            {
                var message = new KeepAliveMessage();
                byte[] bytes = _messageConverter.EncodeMessage(message.GetMessageType(), message);
                // Sent as one complete binary frame with no cancellation, so it waits as long as
                // the send takes.
                await _clientWebSocket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Binary, true, CancellationToken.None);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Unable to answer Grid keep alive: {ExMessage}", ex.Message);
            }
        }
    }
}
