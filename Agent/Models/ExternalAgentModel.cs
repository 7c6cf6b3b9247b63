/*
 * Positional record for an agent; equality compares the capabilities array by reference.
 */
namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentModel(string AgentId, ExternalAgentType AgentType, ExternalAgentCapability[] AgentCapabilities);
}
