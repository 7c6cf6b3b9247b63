/*
 * Tears down a device session. Under a lock on the DeviceSession it detaches the WebSocket
 * session, then tries a bounded close, disposes the socket and asks the registry to unregister the
 * session. Because the detach clears WebSocketSession, any later call for the same session returns
 * at once, so several callers can invoke it. A failure in close, dispose or unregister is logged
 * and the remaining steps still run.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace Minotor.Boundary.WG
{
    public class DeviceSessionFailureHandler : IDeviceSessionFailureHandler
    {
        /// <summary>
        /// WaitAsync stops waiting after 5 s and throws TimeoutException, caught below; the close
        /// itself is not cancelled by this.
        /// </summary>
        private static readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(5);

        private readonly IDeviceSessionRegistry _deviceSessionRegistry;
        private readonly ILogger<DeviceSessionFailureHandler> _logger;

        public DeviceSessionFailureHandler(
            IDeviceSessionRegistry deviceSessionRegistry,
            ILogger<DeviceSessionFailureHandler> logger)
        {
            _deviceSessionRegistry = deviceSessionRegistry;
            _logger = logger;
        }

        public async Task HandleAsync(DeviceSession deviceSession)
        {
            IWebSocketSession? webSocketSession;
            // With two concurrent callers only the first sees a socket; the second finds null and
            // returns.
            lock (deviceSession)
            {
                if (deviceSession.WebSocketSession == null)
                    return;
                webSocketSession = deviceSession.WebSocketSession;
                deviceSession.WebSocketSession = null;
            }
            _logger.LogDebug("Handling failure in Device Session...");
            // Close is tried only on an open socket, or one whose device started the close (the
            // close handshake is completed); failures are logged and cleanup continues. A device
            // that stopped answering never completes the handshake, so the wait is bounded.
            if (webSocketSession.State == WebSocketState.Open || webSocketSession.State == WebSocketState.CloseReceived)
            {
                _logger.LogDebug("Attempting to close WebSocket connection...");
                try
                {
                    await webSocketSession.CloseAsync(WebSocketCloseStatus.NormalClosure).WaitAsync(CloseTimeout);
                }
                catch (Exception ex)
                {
                    _logger.LogDebug(ex, "Unable to close WebSocket connection - possibly it has been already closed");
                }
            }
            _logger.LogDebug("Attempting to dispose WebSocket connection...");
            try
            {
                // Dispose runs whatever the state, including after a close that failed or timed
                // out.
                webSocketSession.Dispose();
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Unable to dispose WebSocket connection - possibly it has been already disposed");
            }
            _logger.LogInformation($"Unregistering session of device s/n '{deviceSession.Device.SerialNumber}'...");
            try
            {
                // The registry takes no action when another session for the same serial number has
                // replaced this one.
                await _deviceSessionRegistry.UnregisterAsync(deviceSession);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Unable to unregister device session: {ex.Message}");
            }
        }
    }
}
