/*
 * Immutable record of a snapshot's name and the time it refers to.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class RecordingEventSnapshot
    {
        public DateTime Time { get; }
        public string Name { get; }

        public RecordingEventSnapshot(DateTime time, string name)
        {
            Time = time;
            Name = name;
        }
    }
}
