/*
 * Returns a new random GUID each call, without reading the device.
 */
using System;

namespace Minotor.Boundary.Clients
{
    public class DefaultDeviceIdProvider : IDeviceIdProvider
    {
        public Guid GetDeviceId(Domain.WG.Device device)
        {
            return Guid.NewGuid();
        }
    }
}
