/*
 * Kinds of WG messages: check-in, live streaming lifecycle steps, and RATF creation and intervals.
 */
namespace Minotor.Boundary.WG.Messages
{
    public enum MessageType
    {
        CheckIn,
        LiveStreamingInitiated,
        LiveStreamingSdpOffer,
        LiveStreamingError,
        LiveStreamingStopped,
        RatfCreate,
        RatfIntervals
    }
}
