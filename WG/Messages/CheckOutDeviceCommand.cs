/*
 * Checkout command sent to a device. It only passes its arguments on to CheckoutCommandData, whose
 * constructor takes them in a different order.
 */
using System;

namespace Minotor.Boundary.WG.Messages
{
    public class CheckOutDeviceCommand : DeviceCommandMessage<CheckoutCommandData>
    {
        public CheckOutDeviceCommand(Guid agencyId, Guid deviceId, Officer officer, Guid configurationId)
            : base(new CheckoutCommandData(agencyId, deviceId, configurationId, officer))
        {
        }
    }
}
