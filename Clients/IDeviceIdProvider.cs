/*
 * Supplies the Guid identifier used for a given domain device.
 */
using System;

namespace Minotor.Boundary.Clients
{
    public interface IDeviceIdProvider
    {
        Guid GetDeviceId(Domain.WG.Device device);
    }
}
