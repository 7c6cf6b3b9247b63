using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Class representing device session in WG platform
    /// </summary>
    public class DeviceSession
    {
        private readonly ILogger<DeviceSession> _logger;

        public DeviceSession(
            DeviceRegistration deviceRegistration,
            ILiveStreamingCommandController liveStreamingCommandController,
            IRatfCreateCommandController ratfCreateCommandController,
            IRatfIntervalsCommandController ratfIntervalsCommandController,
            ILogger<DeviceSession> logger)
        {
            DeviceRegistration = deviceRegistration;
            LiveStreamingCommandController = liveStreamingCommandController;
            RatfCreateCommandController = ratfCreateCommandController;
            RatfIntervalsCommandController = ratfIntervalsCommandController;
            _logger = logger;
        }

        /// <summary>
        /// Device identifier used by device platform, as the grid gave it at registration
        /// </summary>
        public string? Did => DeviceRegistration.Did;

        /// <summary>
        /// Session identifier given to the device at registration
        /// </summary>
        public Guid DeviceId => DeviceRegistration.DeviceId;

        /// <summary>
        /// Device
        /// </summary>
        public Device Device => DeviceRegistration.Device;

        /// <summary>
        /// Registered device
        /// </summary>
        public DeviceRegistration DeviceRegistration { get; }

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
        public IList<SessionCapability>? SessionCapabilities { get; set; }

        /// <summary>
        /// Device location reported at check-in
        /// </summary>
        public DeviceLocation? Location { get; set; }

        /// <summary>
        /// Roaming profiles resolved from the device assignment at check-in
        /// </summary>
        public RoamingProfiles? RoamingProfiles { get; set; }

        public ILiveStreamingCommandController LiveStreamingCommandController { get; }

        public IRatfCreateCommandController RatfCreateCommandController { get; }

        public IRatfIntervalsCommandController RatfIntervalsCommandController { get; }

        /// <summary>
        /// Closes current device session gracefully and disposes corresponding WebSocketSession
        /// </summary>
        /// <returns></returns>
        public async Task CloseAsync()
        {
            // Copied to a local so a concurrent failure handler clearing the property cannot null
            // it between the check and the calls below.
            var webSocketSession = WebSocketSession;
            if (webSocketSession == null)
                return;
            // A socket that is not open cannot be closed gracefully, so the method stops here.
            if (webSocketSession.State != WebSocketState.Open)
            {
                _logger.LogWarning($"Session of device s/n '{Device.SerialNumber}' is not active");
                return;
            }
            _logger.LogInformation($"Closing device session id '{DeviceRegistration.DeviceId}'...");
            await webSocketSession.CloseAsync(WebSocketCloseStatus.NormalClosure);
            // Disposing happens only after a normal close; an exception from close skips
            // it.
            webSocketSession.Dispose();
            _logger.LogInformation($"Device session has been closed");
        }
    }
}
