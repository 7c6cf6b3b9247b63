/*
 * Fieldless message whose whole content is its BOUNDARY_READY type.
 */
namespace Minotor.Boundary.Clients.Messages
{
    public class ReadyMessage : GridMessageBase
    {
        public override GridMessageType GetMessageType() => GridMessageType.BOUNDARY_READY;
    }
}
