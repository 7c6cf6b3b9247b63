/*
 * Registration event data: Device is fixed at construction, and DeviceRegistration can be set and
 * is null until assigned.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WG
{
    public class RegisterDeviceEventArgs
    {
        public RegisterDeviceEventArgs(Device device)
        {
            Device = device;
        }

        public Device Device { get; }

        public DeviceRegistration DeviceRegistration { get; set; }
    }
}
