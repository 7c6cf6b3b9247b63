using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed
{
/// <summary>
/// Sends a StateCaptureCommand to the device and reports success.
/// </summary>
public class GetStateCaptureCommandProcessor : ExternalAgentCommandProcessorWithDeviceSessionBase
{
    public GetStateCaptureCommandProcessor(IDeviceSessionRegistry deviceSessionRegistry) 
        : base(deviceSessionRegistry)
    {
    }

    /// <summary>
    /// Success is reported once the command is sent, without waiting for any captured state from
    /// the device. A failed send throws and is answered as a failure by the feed processor.
    /// </summary>
    protected override async Task ProcessWithDeviceSessionAsync(ExternalAgentCommandModel command,
        DeviceSession deviceSession, Action<ExternalAgentCommandResponseModel> onResponse)
    {
        var commandId = command.Id.Value;

        await deviceSession.WebSocketSession.SendMessageAsync(new StateCaptureCommand(), CancellationToken.None);
        
        onResponse(ExternalAgentCommandResponseModel.GetSuccess(commandId));
    }
}
}
