using System;
using Minotor.Boundary.Agent.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace Minotor.Boundary.Agent.Feed
{
public class ExternalAgentCommandProcessorFactory
{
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
            case CommandType.GetStateCapture:
                return serviceProvider.GetRequiredService<GetStateCaptureCommandProcessor>();
                
            case CommandType.RatfIntervals:
                return serviceProvider.GetRequiredService<RatfIntervalsCommandProcessor>();

            case CommandType.RatfCreate:
                return serviceProvider.GetRequiredService<RatfCreateCommandProcessor>();

            case CommandType.GetAssign:
                return serviceProvider.GetRequiredService<GetAssignCommandProcessor>();

            case CommandType.GetUnassign:
                return serviceProvider.GetRequiredService<GetUnassignCommandProcessor>();

            case CommandType.WsStream:
                return serviceProvider.GetRequiredService<WsStreamCommandProcessor>();

            case CommandType.WebRtcInitiate:
                return serviceProvider.GetRequiredService<WebRtcInitiateCommandProcessor>();
            
            case CommandType.WebRtcSdpAnswer:
                return serviceProvider.GetRequiredService<WebRtcSdpAnswerCommandProcessor>();

            case CommandType.WebRtcStop:
                return serviceProvider.GetRequiredService<WebRtcStopCommandProcessor>();
            
            case CommandType.RemoteRecordingStart:
                return serviceProvider.GetRequiredService<RemoteRecordingStartCommandProcessor>();

            case CommandType.RemoteRecordingStop:
                return serviceProvider.GetRequiredService<RemoteRecordingStopCommandProcessor>();

            // An unmapped type throws ArgumentOutOfRangeException with the type in the message.
            default:
                throw new ArgumentOutOfRangeException(nameof(commandType), commandType,
                    $"No processor defined for command type: {commandType}");
        }
    }
}
}
