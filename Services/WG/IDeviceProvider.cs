/*
 * Contract that looks up a device registration by its Guid.
 */
using System;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Services.WG
{
    public interface IDeviceProvider
    {
        DeviceRegistration GetDeviceRegistrationByDeviceId(Guid deviceId);
    }
}
