/*
 * Snapshot with a name, placed at a time given as a string.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class RecordingEventSnapshotModel
{
    public string Time { get; set; } = null!;

    public string Name { get; set; } = null!;
}
