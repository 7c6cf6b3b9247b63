/*
 * States of a recording event asset; Pending is the zero default value.
 */
namespace Minotor.Boundary.Domain.WG
{
    public enum RecordingEventAssetStatus
    {
        Pending,
        Started,
        Completed,
        Failed
    }
}
