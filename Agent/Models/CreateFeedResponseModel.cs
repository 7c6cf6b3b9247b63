/*
 * Result of creating a feed, with an optional server-state subscription id.
 */
namespace Minotor.Boundary.Agent.Models;

public record CreateFeedResponseModel(string FeedId, int? ServerStateSubscriptionId);
