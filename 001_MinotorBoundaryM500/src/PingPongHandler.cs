using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Minotor.Boundary.M500
{
    public class PingPongHandler : IPingPongHandler, IDeviceMessageHandler
    {
        public const int DefaultPingTimeout = 15*1000; // in milliseconds
        /// <summary>
        /// Set only after a ping send completes, so a failed send leaves the previous time in
        /// place.
        /// </summary>
        public DateTime LastPingTime { get; private set; }

        private readonly IWebSocketSession _session;
        private readonly ILogger<PingPongHandler> _logger;
        private readonly int _pingTimeout;

        public PingPongHandler(IWebSocketSession session, ILogger<PingPongHandler> logger, int pingTimeout = DefaultPingTimeout)
        {
            _session = session;
            _logger = logger;
            _pingTimeout = pingTimeout;
            // perform 1st ping
            SendPingAsync().ConfigureAwait(false);
        }

        public Task HandleAsync(string content)
        {
            _logger.LogDebug($"Received PONG message: {content}");
            // wait here so pingu won't overload
            var task = Task.Delay(_pingTimeout)
                .ContinueWith( _ => SendPingAsync());
            task.ConfigureAwait(false);
            return task;
        }

        public bool CanHandle(string content)
        {
            // Only an exact, case-sensitive "pongo" frame counts as a pong; anything else goes to
            // the message handlers.
            return String.Equals(content, "pongo");
        }

        public async Task SendPingAsync()
        {
            _logger.LogDebug("Sending PING message: pingu...");
            await _session.SendTextAsync("pingu", CancellationToken.None);
            LastPingTime = DateTime.Now;
        }
    }
}
