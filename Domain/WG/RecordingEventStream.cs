/*
 * Describes one stream within a recording event, with its size, tick range, audio channel names
 * and optional assets.
 */
namespace Minotor.Boundary.Domain.WG;

public class RecordingEventStream
{
    /// <summary>
    /// Gives each new stream a fresh random Id.
    /// </summary>
    public RecordingEventStream(string name, int streamNumber, long sizeInBytes)
        : this(Guid.NewGuid(), name, streamNumber, sizeInBytes)
    {
    }

    public RecordingEventStream(Guid id, string name, int streamNumber, long sizeInBytes)
    {
        Id = id;
        Name = name;
        StreamNumber = streamNumber;
        SizeInBytes = sizeInBytes;
    }

    public RecordingEventAsset[]? Assets { get; set; }

    /// <summary>
    /// Unlike the name, size and number, Id can still be set after construction.
    /// </summary>
    public Guid Id { get; set; }
    public string Name { get; }
    public long SizeInBytes { get; }
    public int StreamNumber { get; }
    /// <summary>
    /// Neither constructor sets this, so it must be assigned to link the stream to its event.
    /// </summary>
    public string RecordingEventId { get; set; }
    public long StartTick { get; set; }
    public long StopTick { get; set; }
    public string AudioLeftName { get; set; } = null!;
    public string AudioRightName { get; set; } = null!;
}
