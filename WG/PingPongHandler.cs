/*
 * Keeps a device connection alive by sending a ping text, waiting up to the keep-alive timeout for
 * the answer, pausing for the ping interval and repeating until cancelled. StartAsync and
 * HandleAsync share a TaskCompletionSource. Each round publishes a new one, and HandleAsync,
 * called for content CanHandle accepts, completes it.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Minotor.Boundary.WG
{
    public class PingPongHandler : IPingPongHandler
    {
        public const int DefaultPingInterval = 15*1000; // in milliseconds
        public const string PingMessage = "pingu";
        public const string PongMessage = "pongo";

        public DateTime LastPingTime { get; private set; }

        private readonly IWebSocketSession _session;
        private readonly ILogger<PingPongHandler> _logger;
        private readonly int _keepAliveTimeout;
        private readonly int _pingInterval;
        private TaskCompletionSource? _pong;

        public PingPongHandler(IWebSocketSession session, ILogger<PingPongHandler> logger, int keepAliveTimeout, int pingInterval = DefaultPingInterval)
        {
            _session = session;
            _logger = logger;
            _keepAliveTimeout = keepAliveTimeout;
            _pingInterval = pingInterval;
        }

        /// <summary>
        /// Pings until cancelled; faults when the device does not answer a ping within the
        /// keep-alive timeout.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // Continuations run asynchronously, so TrySetResult in HandleAsync does not run
                // StartAsync's next steps on the receiving thread.
                var pong = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                // Published before the ping goes out, so a pong arriving right after sending
                // completes this round's source.
                Volatile.Write(ref _pong, pong);
                await SendPingAsync(cancellationToken);
                // Example: with a 5 000 ms keep-alive timeout and no pong within 5 s, the delay
                // finishes first and TimeoutException ends StartAsync. Cancellation ends the delay
                // and surfaces as OperationCanceledException.
                var completed = await Task.WhenAny(pong.Task, Task.Delay(_keepAliveTimeout, cancellationToken));
                cancellationToken.ThrowIfCancellationRequested();
                if (completed != pong.Task)
                    throw new TimeoutException($"Device ping/pong timed out. Last ping time: {LastPingTime}");
                // wait here so pingu won't overload
                await Task.Delay(_pingInterval, cancellationToken);
            }
        }

        public Task HandleAsync(string content, CancellationToken cancellationToken)
        {
            _logger.LogDebug($"Received PONG message: {content}");
            // A pong before the first round finds null, and a second pong in the same round does
            // nothing because TrySetResult only succeeds once.
            Volatile.Read(ref _pong)?.TrySetResult();
            return Task.CompletedTask;
        }

        public bool CanHandle(string content)
        {
            return String.Equals(content, PongMessage);
        }

        public async Task SendPingAsync(CancellationToken cancellationToken)
        {
            _logger.LogDebug($"Sending PING message: {PingMessage}...");
            await _session.SendTextAsync(PingMessage, cancellationToken);
            // Set only after the send succeeds.
            LastPingTime = DateTime.Now;
        }
    }
}
