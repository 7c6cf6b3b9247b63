/*
 * Bookmark at a time given as a string, with a label.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class RecordingEventBookmarkModel
{
    public string Time { get; set; } = null!;

    public string Label { get; set; } = null!;
}
