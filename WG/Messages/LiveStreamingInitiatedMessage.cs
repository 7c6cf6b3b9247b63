/*
 * Device notice that streaming has started; it carries only the shared camera and microphone data.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingInitiatedMessage : LiveStreamingMessageBase<BaseLiveStreamingData>
    {
    }
}
