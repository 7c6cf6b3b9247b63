/*
 * Declares how the rest of the code creates, registers, updates, finds and closes device sessions,
 * and learns of changes to them. The delegates return Task, so the code raising an event can await
 * its listeners. Register, update and unregister each have an event that carries the session, and
 * the separate device event lets a listener fill in the registration of a session being created.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Registry of active device sessions, keyed by device serial number
    /// </summary>
    public interface IDeviceSessionRegistry
    {
        delegate Task AsyncDeviceSessionEventHandler(object sender, DeviceSessionEventArgs args);

        delegate Task AsyncRegisterDeviceEventHandler(object sender, RegisterDeviceEventArgs args);

        event AsyncDeviceSessionEventHandler RegisterDeviceSessionEvent;

        event AsyncDeviceSessionEventHandler UpdateDeviceSessionEvent;

        event AsyncDeviceSessionEventHandler UnregisterDeviceSessionEvent;

        /// <summary>
        /// Raised by <see cref="CreateAsync"/>; a listener sets the registration of the device
        /// </summary>
        event AsyncRegisterDeviceEventHandler RegisterDeviceEvent;

        Task<DeviceSession> CreateAsync(Device device);

        Task RegisterAsync(DeviceSession session);

        Task UpdateAsync(DeviceSession session);

        Task UnregisterAsync(DeviceSession session);

        bool HasDeviceSession(string? serialNumber = null, Guid? deviceId = null);

        /// <summary>
        /// Each lookup returns null when no session matches.
        /// </summary>
        DeviceSession? GetDeviceSessionByDid(string did);

        DeviceSession? GetDeviceSessionBySerialNumber(string serialNumber);

        DeviceSession? GetDeviceSessionByDeviceId(Guid deviceId);

        DeviceSession? GetDeviceSessionByDeviceConfigurationId(Guid deviceConfigurationId);

        Task CloseAllDeviceSessionsAsync();
    }
}
