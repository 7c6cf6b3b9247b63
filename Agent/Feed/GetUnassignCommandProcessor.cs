/*
 * Answers an unassign command with success as soon as the base class finds a device session with a
 * socket.
 */
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using System;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed
{
public class GetUnassignCommandProcessor : ExternalAgentCommandProcessorWithDeviceSessionBase
{
    public GetUnassignCommandProcessor(IDeviceSessionRegistry deviceSessionRegistry) 
        : base(deviceSessionRegistry)
    {
    }
    
    protected override Task ProcessWithDeviceSessionAsync(ExternalAgentCommandModel command,
        DeviceSession deviceSession, Action<ExternalAgentCommandResponseModel> onResponse)
    {
        var commandId = command.Id.Value;

        // Nothing is sent to the device, so the base connection check is the only condition for
        // success.
        onResponse(ExternalAgentCommandResponseModel.GetSuccess(commandId));

        return Task.CompletedTask;
    }
}
}
