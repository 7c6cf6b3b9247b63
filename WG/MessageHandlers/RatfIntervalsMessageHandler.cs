/*
 * Completes a session's pending RATF intervals command. Each interval the device sends, a list of
 * times, is converted into a list of Unix-millisecond values for the agent's response model, so an
 * interval of two times becomes two longs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG.MessageHandlers
{
    public class RatfIntervalsMessageHandler : GenericMessageHandlerBase<RatfIntervalsMessage>
    {
        private readonly ILogger<RatfIntervalsMessageHandler> _logger;

        public RatfIntervalsMessageHandler(IJsonSerializer jsonSerializer, ILogger<RatfIntervalsMessageHandler> logger) : base(jsonSerializer)
        {
            _logger = logger;
        }

        /// <summary>
        /// A missing Data or Intervals gives an empty list, not null. Local times are converted to
        /// UTC first, while UTC times are kept as they are.
        /// </summary>
        protected override Task HandleAsync(RatfIntervalsMessage message, DeviceSession deviceSession)
        {
            _logger.LogDebug($"Handling device RATF intervals message for agency '{message.AgencyId}' and device '{message.DeviceId}'...");

            // The agent takes each interval as Unix milliseconds; a time without offset is taken as UTC.
            IList<IList<long>> intervals = (message.Data?.Intervals ?? new List<IList<DateTime>>())
                .Select(interval => (IList<long>)interval
                    .Select(time => new DateTimeOffset(time.Kind == DateTimeKind.Unspecified
                        ? DateTime.SpecifyKind(time, DateTimeKind.Utc)
                        : time.ToUniversalTime()).ToUnixTimeMilliseconds())
                    .ToList())
                .ToList();

            // Unlike the create handler, this one never reports a failure: even an empty list is
            // passed on, and the REID slot stays null.
            deviceSession.RatfIntervalsCommandController.Process(new ExternalAgentRatfCommandResponseModel(intervals, null));

            // Everything above runs synchronously, so a completed task is returned.
            return Task.CompletedTask;
        }
    }
}
