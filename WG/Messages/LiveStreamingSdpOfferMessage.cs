/*
 * Device message that carries an SDP offer payload; it adds no members of its own.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingSdpOfferMessage : LiveStreamingMessageBase<LiveStreamingSdpOfferData>
    {
    }
}
