/*
 * Pairs a recording event id with a recording event status.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class CompleteRecordingEventModel
{
    public string RecordingEventId { get; set; } = null!;

    public RecordingEventStatus Status { get; set; }
}
