/*
 * For a connected device, picks an assignment handler by device type and awaits it. It then
 * reports success and marks the registration as having compatible assignment info.
 */
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using System;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed
{
public class GetAssignCommandProcessor : ExternalAgentCommandProcessorWithDeviceSessionBase
{
    private readonly DeviceAssignmentHandlerFactory _deviceAssignmentHandlerFactory;

    public GetAssignCommandProcessor(IDeviceSessionRegistry deviceSessionRegistry,
        DeviceAssignmentHandlerFactory deviceAssignmentHandlerFactory) 
        : base(deviceSessionRegistry)
    {
        _deviceAssignmentHandlerFactory = deviceAssignmentHandlerFactory;
    }

    protected override async Task ProcessWithDeviceSessionAsync(ExternalAgentCommandModel command,
        DeviceSession deviceSession, Action<ExternalAgentCommandResponseModel> onResponse)
    {
        var commandId = command.Id.Value;
        
        var deviceAssignmentHandler = _deviceAssignmentHandlerFactory.Create(deviceSession.Device.DeviceType);

        await deviceAssignmentHandler.HandleAsync(deviceSession);
        
        // A handler exception skips both the success response and the flag below, and the agent
        // command loop answers the failure.
        onResponse(ExternalAgentCommandResponseModel.GetSuccess(commandId));

        deviceSession.DeviceRegistration.CompatibleAssignmentInfo = true;
    }
}
}
