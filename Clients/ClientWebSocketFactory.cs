/*
 * Supplies client web sockets: an injected instance is returned on every Create call, otherwise
 * each call builds a new ClientWebSocketWrapper.
 */
using System.Net.WebSockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Minotor.Boundary.Clients
{
    public class ClientWebSocketFactory
    {
        private readonly IClientWebSocket _clientWebSocket;
        public ClientWebSocketFactory(IClientWebSocket clientWebSocket)
        {
            _clientWebSocket = clientWebSocket;
        }

        /// <summary>
        /// Leaves the field null, so Create builds a wrapper.
        /// </summary>
        public ClientWebSocketFactory() { }

        public IClientWebSocket Create()
        {
            return _clientWebSocket ?? new ClientWebSocketWrapper();
        }
    }
}
