/*
 * Keeps at most one RATF create command waiting for the device, with no timer. Expiry is checked
 * only when Cache or Process is next called: each of them first answers an expired command as a
 * failure and empties the slot, then does its own work. Process answers the pending command with
 * success when RATF data is given and with RATF_CREATE_FAILED when it is not. All state is read
 * and written under `_rootSync`.
 */
using System;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG.Exceptions;
using Minotor.Boundary.WG.Messages;

namespace Minotor.Boundary.WG
{
    public class RatfCreateCommandController : IRatfCreateCommandController
    {
        /// <summary>
        /// This is in seconds, converted to milliseconds in EvictIfExpired.
        /// </summary>
        public const int DefaultExpiryTimeout = 8;

        private readonly int _expiryTimeout;
        private readonly object _rootSync = new object();
        private (ExternalAgentCommandModel command, Action<ExternalAgentCommandResponseModel> onResponse, DateTime timestamp)? _pendingData;

        public RatfCreateCommandController(int expiryTimeout = DefaultExpiryTimeout)
        {
            _expiryTimeout = expiryTimeout;
        }

        /// <summary>
        /// With the default timeout, take command A cached at 0 s. Caching B at 5 s throws. Caching
        /// B at 9 s first answers A as a failure and then stores B.
        /// </summary>
        public void Cache(ExternalAgentCommandModel command, Action<ExternalAgentCommandResponseModel> onResponse)
        {
            lock (_rootSync)
            {
                // An expired command is answered as a failure and dropped.
                EvictIfExpired();

                if (_pendingData != null)
                    throw new RatfException(
                        $"Failed to cache command {command.Type}: Unprocessed pending command {_pendingData.Value.command.Type}"
                    );

                _pendingData = (command, onResponse, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Eviction runs first, so a reply arriving after the timeout answers the old command as a
        /// failure, finds the slot empty, and throws.
        /// </summary>
        public void Process(ExternalAgentRatfCommandResponseModel? ratf = null)
        {
            lock (_rootSync)
            {
                EvictIfExpired();

                if (_pendingData == null)
                    throw new RatfException("No command pending processing defined");

                var (command, onResponse, _) = _pendingData.Value;

                // A reply with no RATF data counts as a failure with RATF_CREATE_FAILED, yet is
                // still answered through onResponse.
                var response =
                    ratf == null
                    ? ExternalAgentCommandResponseModel.GetFailure(command.Id.Value, new ErrorModel { ErrorCode = Code.RATF_CREATE_FAILED })
                    : ExternalAgentCommandResponseModel.GetSuccess(command.Id.Value);

                // Ratf is set on both outcomes, so on failure it is null.
                response.Ratf = ratf;

                onResponse(response);

                // The slot is emptied only after the callback returns. A Cache called from inside
                // the callback on the same thread would therefore throw.
                _pendingData = null;
            }
        }

        /// <summary>
        /// Must be called under _rootSync. With the default 8, a command older than 8000 ms is
        /// answered as a failure and dropped.
        /// </summary>
        private void EvictIfExpired()
        {
            if (_pendingData != null)
            {
                var elapsed = DateTime.UtcNow.Subtract(_pendingData.Value.timestamp).TotalMilliseconds;

                // The comparison is strictly greater than, so a command aged exactly 8000 ms under
                // the default timeout is still valid.
                if (elapsed > _expiryTimeout * 1000)
                {
                    var (command, onResponse, _) = _pendingData.Value;
                    onResponse(ExternalAgentCommandResponseModel.GetFailure(command.Id.Value, new ErrorModel { ErrorCode = Code.RATF_CREATE_FAILED }));
                    _pendingData = null;
                }
            }
        }
    }
}
