/*
 * Names the kinds of command a device session can carry.
 */
namespace Minotor.Boundary.WG
{
    public enum DeviceCommandType
    {
        CheckOut,
        StateCapture,
        RemoteRecording,
        RatfCreate,
        RatfIntervals,
        LiveStreamingInitiate,
        LiveStreamingSdpAnswer,
        LiveStreamingStop
    }
}
