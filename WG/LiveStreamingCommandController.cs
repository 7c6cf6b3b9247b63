/*
 * Keeps at most one live-streaming command waiting for the device, together with the callback that
 * must answer it. Cache fills the single slot and starts a one-shot timer. One of three paths then
 * answers the command and empties the slot: a WebRTC reply gives success, a device error report
 * gives failure, and timer expiry gives a timeout failure. Every path reads and writes
 * `_pendingData` under `_rootSync`. A second Cache before the first command is answered throws.
 */
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG.Messages;
using System;
using System.Timers;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.WG.Exceptions;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Timer = System.Timers.Timer;

namespace Minotor.Boundary.WG
{
    public class LiveStreamingCommandController : ILiveStreamingCommandController
    {
        /// <summary>
        /// This is in milliseconds because it goes straight to the System.Timers.Timer interval,
        /// unlike the RATF controller's timeout, which is in seconds.
        /// </summary>
        public const int DefaultExpiryTimeout = 8000;

        private readonly IDeviceLogger<LiveStreamingCommandController> _logger;
        private readonly Timer _timer;
        private readonly object _rootSync = new object();
        /// <summary>
        /// Null means nothing is pending. The timestamp is taken in UTC so the expiry handler can
        /// compare it with the timer's signal time.
        /// </summary>
        private (ExternalAgentCommandModel command, Action<ExternalAgentCommandResponseModel> onResponse, DateTime timestamp)? _pendingData;

        public LiveStreamingCommandController(IDeviceLogger<LiveStreamingCommandController> logger, int expiryTimeout = DefaultExpiryTimeout)
        {
            _logger = logger;
            // With AutoReset off the timer fires at most once per Start, so each cached command
            // gets one full countdown of its own.
            _timer = new Timer(expiryTimeout) { AutoReset = false };
            // Subscribed once; expiry answers the command pending when it fires.
            _timer.Elapsed += (_, e) =>
            {
                // The timer fires on a thread-pool thread, so the lock keeps it from racing a
                // Process call that stops the timer too late; an expiry signalled before the
                // pending command was cached belongs to the answered one and is ignored.
                lock (_rootSync)
                {
                    if (_pendingData != null && e.SignalTime.ToUniversalTime() >= _pendingData.Value.timestamp)
                    {
                        _logger.LogError($"Live Streaming command '{_pendingData.Value.command.Type}' has expired");

                        _pendingData.Value.onResponse(
                            ExternalAgentCommandResponseModel.GetFailure(
                                _pendingData.Value.command.Id.Value,
                                new ErrorModel
                                {
                                    ErrorKey = "errorLiveStreamingTimeout",
                                    ErrorArgs = new string[] { _pendingData.Value.command.Type.ToString() },
                                }
                            )
                        );
                        // Emptying the slot after the timeout answer lets the next Cache succeed.
                        _pendingData = null;
                    }
                }
            };
        }

        /// <summary>
        /// Requires an empty slot. Otherwise it throws and leaves the pending command and its timer
        /// untouched. The timestamp and the timer start happen under the same lock, so the expiry
        /// handler never sees a command without its timestamp.
        /// </summary>
        public void Cache(ExternalAgentCommandModel command, Action<ExternalAgentCommandResponseModel> onResponse)
        {
            lock (_rootSync)
            {
                if (_pendingData != null)
                    throw new LiveStreamingException(
                        $"Failed to cache command {command.Type}: Unprocessed pending command {_pendingData.Value.command.Type}"
                    );

                _pendingData = (command, onResponse, DateTime.UtcNow);

                _timer.Start();
            }
        }

        /// <summary>
        /// This is the success path. When no WebRTC payload is given, the response is still a
        /// success, with WebRtc left null. It throws when nothing is pending, for example when a
        /// reply arrives after expiry has already answered the command.
        /// </summary>
        public void Process(ExternalAgentWebRtcCommandResponseModel? webRtc = null)
        {
            lock (_rootSync)
            {
                if (_pendingData == null)
                    throw new LiveStreamingException("Received unexpected WebRTC message from device");

                // Stopping the timer first keeps it from answering this command a second time. If
                // it has already fired and is waiting on the lock, it finds the slot empty once
                // this method returns.
                _timer.Stop();

                var (command, onResponse, _) = _pendingData.Value;

                var response = ExternalAgentCommandResponseModel.GetSuccess(command.Id.Value);
                response.WebRtc = webRtc;

                // The slot is emptied only after the callback returns. A Cache called from inside
                // the callback on the same thread re-enters the lock, still sees this command
                // pending, and throws.
                onResponse(response);

                _pendingData = null;
            }
        }

        /// <summary>
        /// The error is always logged. With nothing pending the method just returns, unlike the
        /// WebRTC overload, which throws in that case.
        /// </summary>
        public void Process(LiveStreamingErrorData data)
        {
            lock (_rootSync)
            {
                _logger.LogError($"Received Live Streaming error message from device: message='{data.Message}', source='{data.SourceType}'");

                if (_pendingData == null)
                    return;

                _timer.Stop();

                var (command, onResponse, _) = _pendingData.Value;

                // The error arguments are the command type and the device's message, with a fixed
                // fallback text when the message is null.
                onResponse(
                    ExternalAgentCommandResponseModel.GetFailure(
                        command.Id.Value,
                        new ErrorModel
                        {
                            ErrorKey = "errorLiveStreaming",
                            ErrorArgs = new string[] { command.Type.ToString(), data.Message ?? "Device Live Streaming error" },
                        }
                    )
                );
                _pendingData = null;
            }
        }
    }
}
