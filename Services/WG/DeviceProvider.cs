/*
 * Finds a device registration through the session registry by device id. It returns null when no
 * session exists, and DeviceService turns that null into a DeviceSessionException.
 */
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WG;
using System;

namespace Minotor.Boundary.Services.WG;

public class DeviceProvider : IDeviceProvider
{
    private readonly IDeviceSessionRegistry _deviceSessionRegistry;

    public DeviceProvider(IDeviceSessionRegistry deviceSessionRegistry)
    {
        _deviceSessionRegistry = deviceSessionRegistry;
    }

    public DeviceRegistration GetDeviceRegistrationByDeviceId(Guid deviceId)
        => _deviceSessionRegistry.GetDeviceSessionByDeviceId(deviceId)?.DeviceRegistration;
}
