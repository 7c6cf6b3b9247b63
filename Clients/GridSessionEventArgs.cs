/*
 * Event data for a grid session event; it carries no fields.
 */
using System;

namespace Minotor.Boundary.Clients
{
    public class GridSessionEventArgs : EventArgs
    {
    }
}
