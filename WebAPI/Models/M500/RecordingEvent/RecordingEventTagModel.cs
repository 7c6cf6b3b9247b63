/*
 * A single tag on a recording event: a field name and a value, both nullable.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.RecordingEvent
{
    public class RecordingEventTagModel
    {
        public string? Field { get; set; }

        public string? Value { get; set; }
    }
}
