/*
 * Exception carrying only a message, for grid connection failures.
 */
using System;

namespace Minotor.Boundary.Clients
{
    public class GridConnectionException : Exception
    {
        public GridConnectionException(string message) : base(message)
        {
        }
    }
}
