using System;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Minotor.Boundary.Domain.M500;
using Minotor.Boundary.Domain.M500.Enums;
using Minotor.Boundary.M500.Messages;
using Minotor.Boundary.M500.Serialization;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.M500
{
    /// <summary>
    /// Class representing device session in Seamless M500 platform
    /// </summary>
    public class DeviceSession
    {
        private readonly ILogger<DeviceSession> _logger;

        public DeviceSession(DeviceRegistration deviceRegistration, ILogger<DeviceSession> logger)
        {
            DeviceRegistration = deviceRegistration;
            _logger = logger;
        }

        /// <summary>
        /// Device identifier used by device platform
        /// </summary>
        public string? Did { get; set; }

        /// <summary>
        /// Device
        /// </summary>
        public Domain.M500.Device Device => DeviceRegistration.Device;

        /// <summary>
        /// Registered device
        /// </summary>
        public DeviceRegistration DeviceRegistration { get; set; }

        /// <summary>
        /// Device WebSocket session
        /// </summary>
        public IWebSocketSession? WebSocketSession { get; set; }

        /// <summary>
        /// Provides information if device is available for check-out or not
        /// </summary>
        public bool AvailableForCheckout{ get; set; }

        /// <summary>
        /// IDs of capabilities devices supports in web socket session
        /// </summary>
        public string[]? SessionCapabilities { get; set; }

        /// <summary>
        /// Closes current device session gracefully and disposes corresponding WebSocketSession after sending Check-out command to device
        /// </summary>
        /// <returns></returns>
        public async Task CloseAsync()
        {
            // Copied to a local so a concurrent failure handler clearing the property cannot null
            // it between the check and the calls below.
            var webSocketSession = WebSocketSession;
            if (webSocketSession == null)
                return;
            // A socket that is not open cannot carry the check-out command, so the method stops
            // here.
            if (webSocketSession.State != WebSocketState.Open)
            {
                _logger.LogWarning($"Session of device s/n '{Device.SerialNumber}' is not active");
                return;
            }
            _logger.LogInformation($"Checking device s/n '{Device.SerialNumber}' out...");
            // The check-out command is sent before the close handshake because the device cannot
            // receive it afterwards.
            await webSocketSession.SendMessageAsync(new CheckOutDeviceCommand());
            _logger.LogInformation($"Closing device session id '{DeviceRegistration.DeviceId}'...");
            await webSocketSession.CloseAsync(WebSocketCloseStatus.NormalClosure);
            // Disposing happens only after a normal close; an exception from send or close skips
            // it.
            webSocketSession.Dispose();
            _logger.LogInformation($"Device session has been closed");
        }
    }
}
