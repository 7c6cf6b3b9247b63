/*
 * Device capabilities after mapping from session capabilities; Unknown is the zero default.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum DeviceCapability
    {
        Unknown,
        LivestreamV2,
        LivestreamV1Camera,
        LivestreamV1Microphone,
        LivestreamV1Display,
        RecordControlViaTarget
    }
}
