/*
 * Attaches a batch of field and value tags to a recording event.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class CreateTagsRequestModel
{
    public string RecordingEventId { get; set; } = null!;

    public RecordingEventTagModel[] Tags { get; set; } = null!;
}
