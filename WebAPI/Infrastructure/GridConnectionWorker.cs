/*
 * The worker connects to the grid through the retry processor, checks the connect result and hands
 * the accept message to the grid events manager. Each attempt builds a fresh token source, linked
 * to the stopping token, that cancels after 30 seconds. A successful attempt lifts that limit so
 * the grid client can go on using the token. Start failures go to the application error handler as
 * startup errors, except when the host is stopping.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Minotor.Boundary.Agent.Events;
using Minotor.Boundary.Clients;
using Minotor.Boundary.Services;

namespace Minotor.Boundary.WebAPI.Infrastructure
{
    /// <summary>
    /// Connects to the grid at start (with retries) and hands the BOUNDARY_ACCEPT to the grid events
    /// manager. A wrong first message, an unsuccessful accept or exhausted retries end the start.
    /// </summary>
    public class GridConnectionWorker : BackgroundService
    {
        /// <summary>
        /// Limit on one connect attempt; once it passes, that attempt's token cancels.
        /// </summary>
        private static readonly TimeSpan AcceptTimeout = TimeSpan.FromSeconds(30);

        private readonly IGridClient _gridClient;
        private readonly IRetryProcessor _retryProcessor;
        private readonly IAgentGridEventsManager _agentGridEventsManager;
        private readonly IApplicationErrorHandler _errorHandler;
        private readonly ILogger<GridConnectionWorker> _logger;
        /// <summary>
        /// Replaced on every attempt; after a successful connect the last one is kept and only
        /// freed in Dispose.
        /// </summary>
        private CancellationTokenSource _connectionCancellationSource;

        public GridConnectionWorker(IGridClient gridClient, IRetryProcessor retryProcessor,
            IAgentGridEventsManager agentGridEventsManager, IApplicationErrorHandler errorHandler,
            ILogger<GridConnectionWorker> logger)
        {
            _gridClient = gridClient;
            _retryProcessor = retryProcessor;
            _agentGridEventsManager = agentGridEventsManager;
            _errorHandler = errorHandler;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            GridConnectResult result = null;

            try
            {
                // The callback logs each failure and returns false once stopping is requested;
                // result holds the value of the attempt that completed.
                await _retryProcessor.RetryAsync(async () => result = await ConnectAsync(stoppingToken), ex =>
                {
                    _logger.LogWarning("Unable to connect to Grid: {ExMessage}", ex.Message);
                    return !stoppingToken.IsCancellationRequested;
                });
            }
            catch (Exception ex)
            {
                // A throw after stop was requested counts as shutdown and is not reported.
                if (stoppingToken.IsCancellationRequested)
                {
                    return;
                }

                await _errorHandler.HandleAsync(ErrorType.StartupError, ex);
                return;
            }

            // The message depends only on result.Success: a connected grid whose accept is missing
            // or unsuccessful reports "did not accept", while a null or failed result reports no
            // BOUNDARY_ACCEPT.
            if (result == null || !result.Success || result.AcceptMessage?.Success != true)
            {
                await _errorHandler.HandleAsync(ErrorType.StartupError,
                    result?.Success == true ? "Grid did not accept the connection" : "Grid did not answer with BOUNDARY_ACCEPT");
                return;
            }

            _agentGridEventsManager.Accepted(result.AcceptMessage);
        }

        /// <summary>
        /// The accept timeout is cancelled once connected; the token stays tied to stoppingToken,
        /// since the client's poll loops and reconnects keep using it.
        /// </summary>
        private async Task<GridConnectResult> ConnectAsync(CancellationToken stoppingToken)
        {
            _connectionCancellationSource?.Dispose();
            _connectionCancellationSource = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken);
            _connectionCancellationSource.CancelAfter(AcceptTimeout);

            GridConnectResult result = await _gridClient.ConnectAsync(_connectionCancellationSource.Token);

            // Disarms the 30-second timer; if the connect throws, the timer stays on a source the
            // next attempt disposes.
            _connectionCancellationSource.CancelAfter(Timeout.InfiniteTimeSpan);
            return result;
        }

        public override void Dispose()
        {
            _connectionCancellationSource?.Dispose();
            base.Dispose();
        }
    }
}
