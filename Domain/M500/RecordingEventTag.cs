/*
 * Immutable field/value pair, used in the Tags array of RecordingEvent.
 */
namespace Minotor.Boundary.Domain.M500;

public class RecordingEventTag
{
    public RecordingEventTag(string field, string value)
    {
        Field = field;
        Value = value;
    }
    
    public string Field { get; }
    
    public string Value { get; }
}
