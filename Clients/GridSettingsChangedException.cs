/*
 * Exception carrying only a message, for changed grid settings.
 */
using System;

namespace Minotor.Boundary.Clients
{
    public class GridSettingsChangedException : Exception
    {
        public GridSettingsChangedException(string message) : base(message)
        {
        }
    }
}
