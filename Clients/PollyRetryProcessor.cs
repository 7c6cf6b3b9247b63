/*
 * Runs an action through a Polly retry pipeline that is newly built on each call. Only exceptions
 * the caller's predicate accepts are retried; other exceptions surface at once. Each retry is
 * logged as a warning together with the delay before the next attempt.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Retry;

namespace Minotor.Boundary.Clients
{
    /// <summary>
    /// Exponential back-off (1 s doubling up to 30 s) for a finite number of retries; when they run
    /// out, the last exception is rethrown.
    /// </summary>
    public class PollyRetryProcessor : IRetryProcessor
    {
        private readonly ILogger<PollyRetryProcessor> _logger;
        private readonly int _maxRetryAttempts;
        private readonly TimeSpan _delay;
        private readonly TimeSpan _maxDelay;

        /// <summary>
        /// The defaults give ten retries, so up to eleven runs; the waits double from 1 s as 1, 2,
        /// 4, 8 and 16 s, and the 30 s cap then holds for every later retry.
        /// </summary>
        public PollyRetryProcessor(ILogger<PollyRetryProcessor> logger, int maxRetryAttempts = 10,
            int delayMilliseconds = 1000, int maxDelayMilliseconds = 30000)
        {
            _logger = logger;
            _maxRetryAttempts = maxRetryAttempts;
            _delay = TimeSpan.FromMilliseconds(delayMilliseconds);
            _maxDelay = TimeSpan.FromMilliseconds(maxDelayMilliseconds);
        }

        public Task RetryAsync(Func<Task> action, Func<Exception, bool> shouldRetry)
        {
            ResiliencePipeline pipeline = new ResiliencePipelineBuilder()
                .AddRetry(new RetryStrategyOptions
                {
                    ShouldHandle = new PredicateBuilder().Handle(shouldRetry),
                    MaxRetryAttempts = _maxRetryAttempts,
                    BackoffType = DelayBackoffType.Exponential,
                    Delay = _delay,
                    MaxDelay = _maxDelay,
                    OnRetry = args =>
                    {
                        // AttemptNumber is zero for the first retry, so adding one reports the
                        // failed attempt with 1-based numbering.
                        _logger.LogWarning("Attempt {AttemptNumber} failed: {ExMessage} - retrying in {RetryDelay}...",
                            args.AttemptNumber + 1, args.Outcome.Exception?.Message, args.RetryDelay);
                        return default;
                    }
                })
                .Build();

            // Polly returns a ValueTask, which is converted to a Task to fit IRetryProcessor.
            return pipeline.ExecuteAsync(async _ => await action()).AsTask();
        }
    }
}
