/*
 * Exception carrying only a message, for grid session failures.
 */
using System;

namespace Minotor.Boundary.Clients
{
    public class GridSessionException : Exception
    {
        public GridSessionException(string message) : base(message)
        {
        }
    }
}
