/*
 * Picks the handler for an incoming grid message type. A keep-alive gets a new
 * KeepAliveMessageHandler on each call, bound to the given socket and given its own typed logger;
 * every other type yields null. Create is virtual, so a subclass can map further types.
 */
using Microsoft.Extensions.Logging;
using Minotor.Boundary.Clients.Messages;

namespace Minotor.Boundary.Clients
{
    /// <summary>
    /// Null for every type without a handler, so BOUNDARY_DEVICE_STATUS goes to its queue.
    /// </summary>
    public class GridMessageHandlerFactory
    {
        private readonly IMessageConverter _messageConverter;
        private readonly ILoggerFactory _loggerFactory;

        public GridMessageHandlerFactory(IMessageConverter messageConverter, ILoggerFactory loggerFactory)
        {
            _messageConverter = messageConverter;
            _loggerFactory = loggerFactory;
        }

        public virtual IGridMessageHandler Create(GridMessageType messageType, IClientWebSocket clientWebSocket)
        {
            switch (messageType)
            {
                case GridMessageType.MKEEP_ALIVE:
                    return new KeepAliveMessageHandler(clientWebSocket, _messageConverter,
                        _loggerFactory.CreateLogger<KeepAliveMessageHandler>());
                default:
                    return null;
            }
        }
    }
}
