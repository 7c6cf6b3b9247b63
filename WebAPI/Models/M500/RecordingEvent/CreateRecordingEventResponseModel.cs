/*
 * Reply to a recording event creation: the new event's identifier, its Reid, and one entry per
 * stream. Each stream entry repeats the stream's number, name and size. It also adds the stream's
 * own identifier, the parent event identifier, start and stop ticks, and left and right audio
 * names.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.RecordingEvent
{
    public class CreateRecordingEventResponseModel
    {
        public string? RecordingEventId { get; set; }
        public string? Reid { get; set; }
        public StreamModel[] Streams { get; set; }

        public class StreamModel
        {
            public string? Id { get; set; }

            public string? Name { get; set; }

            public string? RecordingEventId { get; set; }

            public int StreamNumber { get; set; }

            public long SizeInBytes { get; set; }

            public long StartTick { get; set; }

            public long StopTick { get; set; }

            public string? AudioLeftName { get; set; }

            public string? AudioRightName { get; set; }
        }
    }
}
