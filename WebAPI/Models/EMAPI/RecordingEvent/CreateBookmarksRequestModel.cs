/*
 * Batch of bookmarks, each a time string and a label.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class CreateBookmarksRequestModel
{
    public RecordingEventBookmarkModel[] Bookmarks { get; set; } = null!;
}
