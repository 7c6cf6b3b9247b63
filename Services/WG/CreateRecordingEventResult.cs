/*
 * Pairs a recording event with the CreatePushResult reported for it.
 */
using Minotor.Boundary.Agent;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Services.WG;

public record CreateRecordingEventResult(RecordingEvent RecordingEvent, CreatePushResult Result);
