/*
 * Base of every grid message; each subclass names its own frame type.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public abstract class GridMessageBase
    {
        public abstract GridMessageType GetMessageType();
    }
}
