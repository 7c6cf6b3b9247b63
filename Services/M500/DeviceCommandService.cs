/*
 * Sends a command message to a device over its open web socket session, looked up by the device's
 * Did.
 */
using Minotor.Boundary.M500;
using Minotor.Boundary.M500.Messages;

namespace Minotor.Boundary.Services.M500;

public class DeviceCommandService : IDeviceCommandService
{
    private readonly IDeviceSessionRegistry _deviceSessionRegistry;

    public DeviceCommandService(IDeviceSessionRegistry deviceSessionRegistry)
    {
        _deviceSessionRegistry = deviceSessionRegistry;
    }

    public Task SendAsync(string did, DeviceCommandMessage message)
    {
        var deviceSession = _deviceSessionRegistry.GetDeviceSessionByDid(did);
        // A missing session and a session without a web socket both throw DeviceSessionException,
        // and the send cannot be cancelled.
        if (deviceSession?.WebSocketSession == null)
        {
            throw new DeviceSessionException($"No open session exists for device Did '{did}'");
        }

        return deviceSession.WebSocketSession.SendMessageAsync(message, CancellationToken.None);
    }
}
