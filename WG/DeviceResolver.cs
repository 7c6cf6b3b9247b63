/*
 * Answers identifier lookups from the live session registry: each method finds the registered
 * device session by device id, serial number or configuration id and returns its serial number or
 * Did, or null when none matches. Nothing is cached, so answers follow registrations as they
 * change.
 */
using System;

namespace Minotor.Boundary.WG
{
    public class DeviceResolver : IDeviceResolver
    {
        private readonly IDeviceSessionRegistry _deviceSessionRegistry;

        public DeviceResolver(IDeviceSessionRegistry deviceSessionRegistry)
        {
            _deviceSessionRegistry = deviceSessionRegistry;
        }

        public string? GetSerialNumberByDeviceId(Guid deviceId)
        {
            var deviceSession = _deviceSessionRegistry.GetDeviceSessionByDeviceId(deviceId);
            // Null when no session exists for the identifier.
            return deviceSession?.Device.SerialNumber;
        }

        public string? GetDidByDeviceId(Guid deviceId)
        {
            var deviceSession = _deviceSessionRegistry.GetDeviceSessionByDeviceId(deviceId);
            // Null either when no session exists or when the session has no Did assigned yet.
            return deviceSession?.Did;
        }

        public string? GetDidBySerialNumber(string serialNumber)
        {
            var deviceSession = _deviceSessionRegistry.GetDeviceSessionBySerialNumber(serialNumber);
            return deviceSession?.Did;
        }

        public string? GetDidByDeviceConfigurationId(Guid deviceConfigurationId)
        {
            // When several sessions share a configuration id, the registry returns the first one
            // it enumerates, so which Did comes back is not fixed.
            var deviceSession = _deviceSessionRegistry.GetDeviceSessionByDeviceConfigurationId(deviceConfigurationId);
            return deviceSession?.Did;
        }
    }
}
