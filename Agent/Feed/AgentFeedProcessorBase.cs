/*
 * Deserializes a raw feed into an event set and passes each event to the subclass's ProcessAsync
 * in turn. It returns the feed's NextId once every event has been handled.
 */
using System.Threading.Tasks;
using System.Text.Json;
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Serialization;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Agent.Feed
{
public abstract class AgentFeedProcessorBase<T> : IAgentFeedProcessor where T : AgentEventBaseModel
{
    private readonly IJsonSerializer _jsonSerializer;
    private readonly ILogger<AgentFeedProcessorBase<T>> _logger;

    protected AgentFeedProcessorBase(IJsonSerializer jsonSerializer, ILogger<AgentFeedProcessorBase<T>> logger)
    {
        _jsonSerializer = jsonSerializer;
        _logger = logger;
    }
    public async Task<int> ProcessAsync(string rawFeed)
    {
        var feed = _jsonSerializer.Deserialize<FeedEventSetModel<T>>(rawFeed);

        if (feed == null)
        {
            throw new InvalidDataException("Invalid Agent feed received: " + rawFeed);
        }

        // A feed with no Data still returns its NextId and processes no events.
        if (feed.Data != null)
        {
            _logger.LogDebug($"Received event set with {feed.Data.Count} events");

            foreach (var @event in feed.Data.Values)
            {
                _logger.LogDebug("Processing event: " + _jsonSerializer.Serialize(@event) + " ...");

                await ProcessAsync(@event);
            }
        }

        // If NextId is missing, Value throws, even after all events have been processed.
        return feed.NextId.Value;
    }

    protected abstract Task ProcessAsync(T @event);
}
}
