/*
 * Command envelope limited to live-streaming payloads; otherwise it behaves the same as
 * DeviceCommandMessage.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingCommandMessage<TData> : DeviceCommandMessage<TData> where TData : LiveStreamingCommandData
    {
        public LiveStreamingCommandMessage(TData data) : base(data)
        {
        }
    }
}
