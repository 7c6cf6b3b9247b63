/*
 * Base for live-streaming device messages; Data may be null, and the handlers treat that case
 * separately.
 */
namespace Minotor.Boundary.WG.Messages
{
    public abstract class LiveStreamingMessageBase<TData> : BaseDeviceMessage where TData : BaseLiveStreamingData
    {
        public TData? Data { get; init; }
    }
}
