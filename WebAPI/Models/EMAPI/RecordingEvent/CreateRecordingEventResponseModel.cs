/*
 * Reply that the mutator maps from a RecordingEvent: the event id, the Reid and its streams.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class CreateRecordingEventResponseModel
{
    public string RecordingEventId { get; set; } = null!;

    public string Reid { get; set; } = null!;

    public StreamModel[] Streams { get; set; } = null!;

    /// <summary>
    /// Stream entry with its own id linked back through RecordingEventId, a tick range from
    /// StartTick to StopTick, and names for the left and right audio.
    /// </summary>
    public class StreamModel
    {
        public string Id { get; set; } = null!;

        public string Name { get; set; } = null!;

        public string RecordingEventId { get; set; } = null!;

        public int StreamNumber { get; set; }

        public long SizeInBytes { get; set; }

        public long StartTick { get; set; }

        public long StopTick { get; set; }

        public string AudioLeftName { get; set; } = null!;

        public string AudioRightName { get; set; } = null!;
    }
}
