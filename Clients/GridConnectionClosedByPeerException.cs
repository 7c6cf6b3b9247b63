/*
 * Exception carrying a message, for a grid connection closed by the peer.
 */
using System;

namespace Minotor.Boundary.Clients
{
    public class GridConnectionClosedByPeerException : Exception
    {
        public GridConnectionClosedByPeerException(string message) : base(message)
        {
        }
    }
}
