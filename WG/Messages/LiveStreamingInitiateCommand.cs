/*
 * Command telling a device to start live streaming.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingInitiateCommand : LiveStreamingCommandMessage<LiveStreamingInitiateData>
    {
        public LiveStreamingInitiateCommand(LiveStreamingInitiateData data) : base(data)
        {
        }
        
        /// <summary>
        /// Builds a VMEX-protocol start command for one camera and a single microphone; the URL is
        /// serialized under the name URL.
        /// </summary>
        public static LiveStreamingInitiateCommand CreateForVMEX(string url, string camera, string mic)
            => new LiveStreamingInitiateCommand(new LiveStreamingInitiateData(camera)
            {
                Protocol = LiveStreamingProtocol.VMEX,
                Url = url,
                Mics = new []{mic}
            });
    }
}
