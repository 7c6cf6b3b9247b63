/*
 * Immutable field-and-value pair attached to a recording event.
 */
namespace Minotor.Boundary.Domain.WG
{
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
}
