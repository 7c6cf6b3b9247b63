/*
 * Positional record linking a feed id to an agent id.
 */
namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentSubscriptionModel(string FeedId, string AgentId);
}
