/*
 * Command that sends an SDP answer back to a device for a live-streaming session.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingSdpAnswerCommand : LiveStreamingCommandMessage<LiveStreamingSdpAnswerData>
    {
        public LiveStreamingSdpAnswerCommand(LiveStreamingSdpAnswerData data) : base(data)
        {
        }
    }
}
