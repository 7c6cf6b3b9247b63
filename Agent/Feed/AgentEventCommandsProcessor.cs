/*
 * Runs each command in an agent event through a processor chosen by its command type, and passes
 * every response the processor reports to the status manager through a callback. Commands run one
 * after another, each awaited before the next starts. An exception in one command is answered as a
 * failure, or only logged when the command has no Id, and does not stop the rest.
 */
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Serialization;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed
{
public class AgentEventCommandsProcessor : AgentFeedProcessorBase<AgentEventCommandsModel>
{
    private readonly ExternalAgentCommandProcessorFactory _commandProcessorFactory;
    private readonly IAgentStatusManager _agentStatusManager;
    private readonly ILogger<AgentEventCommandsProcessor> _logger;
    
    public AgentEventCommandsProcessor(
        ExternalAgentCommandProcessorFactory commandProcessorFactory,
        IAgentStatusManager agentStatusManager,
        IJsonSerializer jsonSerializer,
        ILogger<AgentEventCommandsProcessor> logger) : base(jsonSerializer, logger)
    {
        _commandProcessorFactory = commandProcessorFactory;
        _agentStatusManager = agentStatusManager;
        _logger = logger;
    }

    /// <summary>
    /// Commands are handled in list order, so a slow device send holds back the later commands of
    /// the same event.
    /// </summary>
    protected override async Task ProcessAsync(AgentEventCommandsModel @event)
    {
        foreach (var command in @event.AgentCommands)
        {
            _logger.LogDebug($"Handling Agent event command {command.Type}...");

            try
            {
                var commandProcessor = _commandProcessorFactory.Create(command.Type);

                // Processors may report failures themselves through this callback without
                // throwing, for example when the device has no connection.
                await commandProcessor.ProcessAsync(command,
                    (response) =>
                    {
                        _agentStatusManager.CommandComplete(response);
                    });
            }
            catch (System.Exception e)
            {
                // A thrown exception becomes a failure response with args [command type, message],
                // and the loop continues with the next command. A command without an Id cannot be
                // answered.
                if (command.Id == null)
                {
                    _logger.LogError(e, $"Failed to process Agent command {command.Type} without an Id");
                    continue;
                }

                _agentStatusManager.CommandComplete(ExternalAgentCommandResponseModel.GetFailure(command.Id.Value,
                    new ErrorModel
                    {
                        ErrorKey = "errorProcessAgentCommand",
                        ErrorArgs = new[] { command.Type.ToString(), e.Message }
                    }));
            }
        }
    }
}
}
