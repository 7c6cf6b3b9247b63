/*
 * Device error payload; the error handler requires SourceType or Message to be set.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class LiveStreamingErrorData : BaseLiveStreamingData
    {
        public string? SourceType { get; set; }
        public string? Message { get; set; }
    }
}
