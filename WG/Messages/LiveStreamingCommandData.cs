/*
 * Base for live-streaming command payloads; it adds nothing beyond the command type.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingCommandData : DeviceCommandData
    {
        public LiveStreamingCommandData(DeviceCommandType type) : base(type)
        {
        }
    }
}
