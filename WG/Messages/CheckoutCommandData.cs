/*
 * Payload of a checkout command, tagged DeviceCommandType.CheckOut.
 */
using System;

namespace Minotor.Boundary.WG.Messages
{
    public class CheckoutCommandData : DeviceCommandData
    {
        public CheckoutCommandData(Guid agencyId, Guid deviceId, Guid configurationId, Officer officer) : base(DeviceCommandType.CheckOut)
        {
            AgencyId = agencyId;
            DeviceId = deviceId;
            // OfficerId repeats officer.Id, so the id appears both at the top level and inside
            // Officer; a null officer throws here.
            OfficerId = officer.Id;
            ConfigurationId = configurationId;

            Officer = officer;
        }

        public Guid AgencyId { get; init; }
        public Guid DeviceId { get; init; }
        public Guid OfficerId { get; init; }
        public Guid ConfigurationId { get; init; }
        public Officer Officer { get; init; }
    }
}
