/*
 * Command telling a device to stop live streaming for the camera named in its payload.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingStopCommand : LiveStreamingCommandMessage<LiveStreamingStopData>
    {
        public LiveStreamingStopCommand(LiveStreamingStopData data) : base(data)
        {
        }
    }
}
