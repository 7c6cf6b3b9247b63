/*
 * Keep-alive message with no fields, used both when receiving and when replying.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public class KeepAliveMessage : GridMessageBase
    {
        public override GridMessageType GetMessageType() => GridMessageType.MKEEP_ALIVE;
    }
}
