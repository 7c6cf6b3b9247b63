using Minotor.Boundary.Clients.Messages;

namespace Minotor.Boundary.Clients
{
    public class GridConnectResult
    {
        public GridConnectResult(bool success, AcceptMessage message)
        {
            Success = success;
            AcceptMessage = message;
        }

        /// <summary>
        /// True when the first message was a BOUNDARY_ACCEPT; the accept's own Success is separate.
        /// </summary>
        public bool Success { get; }

        public AcceptMessage AcceptMessage { get; }
    }
}
