/*
 * Record of a named camera's recording state, streaming state and streaming-active flag.
 */
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentDeviceCameraModel(string Name, DeviceRecordingState RecordingState, DeviceStreamState StreamingState, bool StreamingActive);
}
