/*
 * Turns a command type from the agent feed into its processor, resolved from a new DI scope.
 * AgentEventCommandsProcessor calls Create once per command and awaits the result. Any exception
 * thrown here, from an unmapped type or an unregistered service, is caught there and answered as
 * an errorProcessAgentCommand failure, provided the command has an Id.
 */
using System;
using Minotor.Boundary.Agent.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace Minotor.Boundary.Agent.Feed
{
public class ExternalAgentCommandProcessorFactory
{
    /// <summary>
    /// Held for the factory's lifetime. Each Create call uses it to open its own scope.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public ExternalAgentCommandProcessorFactory(IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    /// <summary>
    /// Each call opens a new scope, so scoped dependencies are not shared between commands.
    /// </summary>
    public virtual IExternalAgentCommandProcessor Create(CommandType commandType)
    {
        var serviceProvider = _serviceScopeFactory.CreateScope().ServiceProvider;

        // A new CommandType needs a case here, and its processor type must be registered with DI.
        // GetRequiredService throws InvalidOperationException for an unregistered type.
        switch (commandType)
        {
            case CommandType.GET_STATE_CAPTURE:
                // This processor answers with success as soon as the StateCaptureCommand is sent
                // to the device session.
                return serviceProvider.GetRequiredService<GetStateCaptureCommandProcessor>();
                
            case CommandType.GET_RATF_INTERVALS:
                return serviceProvider.GetRequiredService<RatfIntervalsCommandProcessor>();

            case CommandType.RATF_CREATE:
                return serviceProvider.GetRequiredService<RatfCreateCommandProcessor>();

            case CommandType.ASSIGN:
                return serviceProvider.GetRequiredService<GetAssignCommandProcessor>();

            case CommandType.UNASSIGN:
                return serviceProvider.GetRequiredService<GetUnassignCommandProcessor>();

            case CommandType.WS_STREAM_CONNECT:
                return serviceProvider.GetRequiredService<WsStreamCommandProcessor>();

            // The initiate, SDP answer and stop commands are separate entries in the feed, so each
            // one resolves its processor in its own scope.
            case CommandType.WEB_RTC_INITIATE:
                return serviceProvider.GetRequiredService<WebRtcInitiateCommandProcessor>();
            
            case CommandType.WEB_RTC_SDP_ANSWER:
                return serviceProvider.GetRequiredService<WebRtcSdpAnswerCommandProcessor>();

            case CommandType.WEB_RTC_STOP:
                return serviceProvider.GetRequiredService<WebRtcStopCommandProcessor>();
            
            case CommandType.REC_CTL_START:
                return serviceProvider.GetRequiredService<RemoteRecordingStartCommandProcessor>();

            case CommandType.REC_CTL_STOP:
                return serviceProvider.GetRequiredService<RemoteRecordingStopCommandProcessor>();

            // An unmapped type throws ArgumentOutOfRangeException with the type in the message.
            default:
                // The feed processor catches this, and the failure's args become [command type,
                // exception message], with the message text set here.
                throw new ArgumentOutOfRangeException(nameof(commandType), commandType,
                    $"No processor defined for command type: {commandType}");
        }
    }
}
}
