/*
 * Device notice that streaming has stopped; it carries only the shared camera and microphone data.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingStoppedMessage : LiveStreamingMessageBase<BaseLiveStreamingData>
    {
    }
}
