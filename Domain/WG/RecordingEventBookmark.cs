/*
 * Marks a moment in a recording with an optional label that defaults to null.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class RecordingEventBookmark
    {
        public DateTime Time { get; }
        public string? Label { get; }

        public RecordingEventBookmark(DateTime time, string? label = null)
        {
            Time = time;
            Label = label;
        }
    }
}
