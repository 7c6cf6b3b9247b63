/*
 * Holds at most one pending Ratf intervals command and completes it when the device's answer
 * arrives. Cache stores the command with its response callback and a UTC timestamp. Process
 * answers that callback with success and clears the slot. Each call first evicts an entry older
 * than the timeout, answering it with an errorRatfTimeout failure. One lock serializes every
 * access to the slot.
 */
using System;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG.Exceptions;

namespace Minotor.Boundary.WG
{
    public class RatfIntervalsCommandController : IRatfIntervalsCommandController
    {
        public const int DefaultExpiryTimeout = 8;

        private readonly int _expiryTimeout;
        private (ExternalAgentCommandModel command, Action<ExternalAgentCommandResponseModel> onResponse, DateTime timestamp)? _pendingData;
        private readonly object _rootSync = new object();

        public RatfIntervalsCommandController(int expiryTimeout = DefaultExpiryTimeout)
        {
            _expiryTimeout = expiryTimeout;
        }

        public void Cache(ExternalAgentCommandModel command, Action<ExternalAgentCommandResponseModel> onResponse)
        {
            lock (_rootSync)
            {
                EvictIfExpired();
                if (_pendingData.HasValue)
                {
                    // A second Cache call is refused while an unexpired command is still waiting,
                    // and the new callback is not invoked.
                    throw new RatfException(
                        $"Failed to cache command {command.Type}: Unprocessed pending command {_pendingData.Value.command.Type}");
                }

                _pendingData = (command, onResponse, DateTime.UtcNow);
            }
        }

        public void Process(ExternalAgentRatfCommandResponseModel? ratf = null)
        {
            lock (_rootSync)
            {
                EvictIfExpired();
                if (!_pendingData.HasValue)
                {
                    throw new RatfException("No command pending processing defined");
                }

                var response = ExternalAgentCommandResponseModel.GetSuccess(_pendingData.Value.command.Id!.Value);
                response.Ratf = ratf;
                // Callbacks run while the lock is held. The slot is cleared only after the
                // callback returns, so if the callback throws, the entry stays pending.
                _pendingData.Value.onResponse.Invoke(response);
                _pendingData = null;
            }
        }

        private void EvictIfExpired()
        {
            // The timeout is in seconds. With the default of 8, an entry cached 8500 ms ago is
            // over the 8000 ms limit and is evicted, while one exactly 8000 ms old is kept.
            if (_pendingData.HasValue && DateTime.UtcNow.Subtract(_pendingData.Value.timestamp).TotalMilliseconds > (_expiryTimeout * 1000))
            {
                var command = _pendingData.Value.command;
                _pendingData.Value.onResponse.Invoke(ExternalAgentCommandResponseModel.GetFailure(command.Id!.Value,
                    new ErrorModel { ErrorKey = "errorRatfTimeout", ErrorArgs = new string[] { command.Type.ToString() } }));
                _pendingData = null;
            }
        }
    }
}
