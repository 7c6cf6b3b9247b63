/*
 * Agent event that carries a mutable list of external agent commands, starting out empty.
 */
using Minotor.Boundary.Agent.Contracts;

namespace Minotor.Boundary.Agent.Models;

public record AgentEventCommandsModel : AgentEventBaseModel
{
    public IList<ExternalAgentCommandModel> AgentCommands = new List<ExternalAgentCommandModel>();
}
