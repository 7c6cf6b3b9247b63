/*
 * Field and value pair; the mutator maps each one into a RecordingEventTag.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class RecordingEventTagModel
{
    public string Field { get; set; } = null!;

    public string Value { get; set; } = null!;
}
