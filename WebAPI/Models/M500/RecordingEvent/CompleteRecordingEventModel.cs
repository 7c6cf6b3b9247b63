/*
 * Identifies a recording event by its string identifier and gives it a domain recording-event
 * status.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.M500.RecordingEvent
{
    public class CompleteRecordingEventModel
    {
        public string RecordingEventId { get; set; }
        public RecordingEventStatus Status { get; set; }
    }
}
