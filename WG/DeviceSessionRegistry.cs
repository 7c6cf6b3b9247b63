/*
 * Holds the active device sessions in a dictionary keyed by device serial number. It raises async
 * events to listeners when sessions are registered, updated or unregistered, and when a device
 * needs grid registration. CreateAsync gets a DeviceRegistration from RegisterDeviceEvent
 * listeners, builds the session through the factory and registers it. Registering a different
 * session under a serial number already present replaces the stored one and disposes its WebSocket
 * session without raising the register event; unregistering removes only the exact instance
 * stored. Every access to the dictionary takes a lock on it, so check-then-act steps run together.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Minotor.Boundary.Domain.WG;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG
{
    public class DeviceSessionRegistry : IDeviceSessionRegistry
    {
        private readonly DeviceSessionFactory _deviceSessionFactory;
        private readonly ILogger<DeviceSessionRegistry> _logger;
        private readonly ConcurrentDictionary<string, DeviceSession> _deviceSessions;
        public event IDeviceSessionRegistry.AsyncDeviceSessionEventHandler RegisterDeviceSessionEvent;
        public event IDeviceSessionRegistry.AsyncDeviceSessionEventHandler UpdateDeviceSessionEvent;
        public event IDeviceSessionRegistry.AsyncDeviceSessionEventHandler UnregisterDeviceSessionEvent;
        public event IDeviceSessionRegistry.AsyncRegisterDeviceEventHandler RegisterDeviceEvent;

        public DeviceSessionRegistry(DeviceSessionFactory deviceSessionFactory, ILogger<DeviceSessionRegistry> logger)
        {
            _deviceSessionFactory = deviceSessionFactory;
            _logger = logger;
            _deviceSessions = new ConcurrentDictionary<string, DeviceSession>();
        }

        public async Task<DeviceSession> CreateAsync(Device device)
        {
            // Listeners register the device with the grid and hand back its registration (Did).
            var args = new RegisterDeviceEventArgs(device);
            // With several subscribers the multicast delegate runs them all, but only the task
            // returned by the last one is awaited.
            if (RegisterDeviceEvent != null)
                await RegisterDeviceEvent(this, args);
            // With no subscriber, or none that set a registration, creation fails here.
            if (args.DeviceRegistration == null)
                throw new DeviceSessionException($"Device with s/n '{device.SerialNumber}' is not registered in grid");
            var session = _deviceSessionFactory.Create(args.DeviceRegistration);
            await RegisterAsync(session);
            return session;
        }

        public Task RegisterAsync(DeviceSession session)
        {
            var serialNumber = session.Device.SerialNumber;
            // find old session
            DeviceSession? prevSession = null;
            lock (_deviceSessions)
            {
                // Traces: a new serial number is added and prevSession stays null. The same
                // instance again also leaves it null and the register event is raised again. A
                // different instance sets prevSession to the stored one.
                _deviceSessions.AddOrUpdate(serialNumber, session, (_, prev) =>
                    {
                        // Re-registering the same instance changes nothing; a different instance
                        // replaces the old one.
                        if (prev != session) // somehow its about new device registration
                        {
                            prevSession = prev;
                        }
                        return session;
                    }
                );
            }
            // close old WebSocket Session
            if (prevSession != null)
            {
                try
                {
                    // Only the old socket is disposed; the replaced session is not unregistered
                    // and no unregister event is raised.
                    prevSession.WebSocketSession?.Dispose();
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Unable to dispose old WebSocket session");
                }
            }
            else if (RegisterDeviceSessionEvent != null)
            {
                // notify listeners about event
                return RegisterDeviceSessionEvent(this, new DeviceSessionEventArgs(session));
            }
            // Reached after a replacement, or when the register event has no subscriber.
            return Task.CompletedTask;
        }

        public Task UpdateAsync(DeviceSession session)
        {
            var serialNumber = session.Device.SerialNumber;
            lock (_deviceSessions)
            {
                // Only the serial number is checked, not that this instance is the stored one.
                if (!_deviceSessions.ContainsKey(serialNumber))
                    throw new DeviceSessionException($"No open session exists for device with s/n '{serialNumber}'");
            }
            if (UpdateDeviceSessionEvent != null)
            {
                // notify listeners about event
                return UpdateDeviceSessionEvent(this, new DeviceSessionEventArgs(session));
            }
            return Task.CompletedTask;
        }

        public Task UnregisterAsync(DeviceSession session)
        {
            var serialNumber = session.Device.SerialNumber;
            // remove device session from registry
            lock (_deviceSessions)
            {
                // A missing serial number is logged and the method returns without raising an
                // event.
                if (!_deviceSessions.ContainsKey(serialNumber))
                {
                    _logger.LogWarning($"No open session exists for device with s/n '{serialNumber}'");
                    return Task.CompletedTask;
                }
                // check if unregistered session is the one registered now
                if (session != _deviceSessions[serialNumber])
                {
                    _logger.LogWarning($"Another session for device with s/n '{serialNumber}' is registered -> no action taken");
                    return Task.CompletedTask;
                }
                _deviceSessions.Remove(serialNumber, out DeviceSession _);
            }
            // The unregister event fires only after a real removal.
            if (UnregisterDeviceSessionEvent != null)
            {
                // notify listeners about event
                return UnregisterDeviceSessionEvent(this, new DeviceSessionEventArgs(session));
            }
            return Task.CompletedTask;
        }

        public bool HasDeviceSession(string? serialNumber = null, Guid? deviceId = null)
        {
            lock (_deviceSessions)
            {
                // A serial number takes precedence over deviceId. With both null the result is
                // false, and a deviceId lookup scans every session.
                if (serialNumber != null)
                    return _deviceSessions.ContainsKey(serialNumber);
                return deviceId != null && _deviceSessions.Any(x => deviceId.Equals(x.Value.DeviceRegistration.DeviceId));
            }
        }

        public DeviceSession? GetDeviceSessionByDid(string did)
        {
            lock (_deviceSessions)
            {
                // SingleOrDefault throws InvalidOperationException if two stored sessions share a
                // Did; no match gives null.
                return _deviceSessions.Values.SingleOrDefault(x => x.Did == did);
            }
        }

        public DeviceSession? GetDeviceSessionBySerialNumber(string serialNumber)
        {
            lock (_deviceSessions)
            {
                return _deviceSessions.TryGetValue(serialNumber, out var session) ? session : null;
            }
        }

        public DeviceSession? GetDeviceSessionByDeviceId(Guid deviceId)
        {
            lock (_deviceSessions)
            {
                // As with Did, a DeviceId held by two sessions throws rather than picking one.
                return _deviceSessions.Select(x => x.Value).SingleOrDefault(x => deviceId.Equals(x.DeviceRegistration.DeviceId));
            }
        }

        public DeviceSession? GetDeviceSessionByDeviceConfigurationId(Guid deviceConfigurationId)
        {
            lock (_deviceSessions)
            {
                // FirstOrDefault returns the first match in enumeration order when several devices
                // share a configuration ID.
                return _deviceSessions.Values.FirstOrDefault(x => deviceConfigurationId.Equals(x.Device.DeviceConfigurationId));
            }
        }

        public async Task CloseAllDeviceSessionsAsync()
        {
            _logger.LogInformation("Closing all active device sessions...");
            var tasks = new List<Task>();
            lock (_deviceSessions)
            {
                // Close tasks are started under the lock, and the dictionary is cleared before
                // they are awaited outside it. No unregister events are raised, and WhenAll
                // rethrows a close failure only after every close has finished.
                tasks.AddRange(_deviceSessions.Select(x => x.Value).Select(deviceSession => deviceSession.CloseAsync()));
                _deviceSessions.Clear();
            }
            await Task.WhenAll(tasks);
        }
    }
}
