/*
 * Empty abstract base record that the agent event payload models derive from.
 */
namespace Minotor.Boundary.Agent.Models;

public abstract record AgentEventBaseModel;
