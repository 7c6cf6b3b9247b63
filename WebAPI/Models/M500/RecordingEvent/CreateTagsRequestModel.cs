
/*
 * Adds field/value tags to an existing recording event, which is named by its identifier.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.RecordingEvent
{
    public class CreateTagsRequestModel
    {
        public string? RecordingEventId { get; set; }

        public RecordingEventTagModel[] Tags { get; set; }
    }
}
