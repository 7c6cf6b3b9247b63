/*
 * Header shared by device messages; the handlers check DeviceId against the session's registered
 * device.
 */
using System;

namespace Minotor.Boundary.WG.Messages
{
    public class BaseDeviceMessage
    {
        public Guid AgencyId { get; set; }
        public Guid DeviceId { get; set; }
        public MessageType Type { get; set; }
    }
}
