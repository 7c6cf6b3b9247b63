/*
 * Device check-in payload: optional location, checkout availability, and session capabilities as
 * unparsed strings.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WG.Messages
{
    public class CheckInDeviceMessage : BaseDeviceMessage
    {
        public DeviceLocation? Location { get; set; }
        public bool AvailableForCheckout { get; set; }
        public string[]? SessionCapabilities { get; set; }
    }
}
