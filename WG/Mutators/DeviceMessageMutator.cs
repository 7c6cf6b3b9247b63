/*
 * Maps capability names reported by devices to SessionCapability values.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WG.Mutators
{
    public class DeviceMessageMutator : IDeviceMessageMutator
    {
        /// <summary>
        /// Matching is exact and case-sensitive. VmexStreaming maps to LiveStreamingVmex. Any other
        /// value, including null or checkout written in lower case, gives Unknown instead of
        /// throwing.
        /// </summary>
        public SessionCapability ParseSessionCapability(string value)
            => value switch
            {
                "RatfRequests" => SessionCapability.RatfRequests,
                "StateCaptureRequests" => SessionCapability.StateCaptureRequests,
                "Checkout" => SessionCapability.Checkout,
                "RemoteRecording" => SessionCapability.RemoteRecording,
                "VmexStreaming" => SessionCapability.LiveStreamingVmex,
                _ => SessionCapability.Unknown
            };
    }
}
