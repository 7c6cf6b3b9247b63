/*
 * Outcome of a recording event, Ok or Failed; Ok is the default.
 */
namespace Minotor.Boundary.Domain.WG
{
    public enum RecordingEventStatus
    {
        Ok,
        Failed
    }
}
