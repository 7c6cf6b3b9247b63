/*
 * One stream within a recording event. Name, number and byte size are fixed at construction.
 * Assets, the parent event id, the tick range and the left and right audio names are set later.
 */
namespace Minotor.Boundary.Domain.M500;

public class RecordingEventStream
{
    public RecordingEventStream(Guid id, string name, int streamNumber, long sizeInBytes)
    {
        Id = id;
        Name = name;
        StreamNumber = streamNumber;
        SizeInBytes = sizeInBytes;
    }

    public RecordingEventStream(string name, int streamNumber, long sizeInBytes)
        : this(Guid.NewGuid(), name, streamNumber, sizeInBytes)
    {
    }

    public RecordingEventAsset[] Assets { get; set; }

    /// <summary>
    /// Unlike the other constructor-set values, Id has a public setter and can be replaced after
    /// construction.
    /// </summary>
    public Guid Id { get; set; }

    public string Name { get; }

    public long SizeInBytes { get; }

    public int StreamNumber { get; }

    /// <summary>
    /// Parent event reference held as a string, while RecordingEvent.Id is a Guid.
    /// </summary>
    public string RecordingEventId { get; set; }

    public long StartTick { get; set; }

    public long StopTick { get; set; }

    public string AudioLeftName { get; set; }

    public string AudioRightName { get; set; }
}
