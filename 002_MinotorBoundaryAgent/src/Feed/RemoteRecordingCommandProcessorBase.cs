using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using System;

namespace Minotor.Boundary.Agent.Feed;

/// <summary>
/// Sends a start or stop recording action to the device and reports success at once, without
/// waiting for the device to reply.
/// </summary>
public abstract class RemoteRecordingCommandProcessorBase : ExternalAgentCommandProcessorWithDeviceSessionBase
{
    protected abstract RemoteRecordingAction Action { get; }

    protected RemoteRecordingCommandProcessorBase(IDeviceSessionRegistry deviceSessionRegistry)
        : base(deviceSessionRegistry)
    {
    }

    protected override Task ProcessWithDeviceSessionAsync(ExternalAgentCommandModel command, DeviceSession deviceSession, Action<ExternalAgentCommandResponseModel> onResponse)
    {
        var commandId = command.Id.Value;

        // The send is discarded rather than awaited, so a failed send is never reported back and
        // the success below is sent regardless.
        _ = deviceSession.WebSocketSession.SendMessageAsync(new RemoteRecordingCommand(Action));

        // Success here means only that the message was handed off for sending.
        onResponse(ExternalAgentCommandResponseModel.GetSuccess(commandId));

        return Task.CompletedTask;
    }
}

public class RemoteRecordingStartCommandProcessor : RemoteRecordingCommandProcessorBase
{
    public RemoteRecordingStartCommandProcessor(IDeviceSessionRegistry deviceSessionRegistry)
        : base(deviceSessionRegistry)
    {
    }

    protected override RemoteRecordingAction Action => RemoteRecordingAction.Start;
}

public class RemoteRecordingStopCommandProcessor : RemoteRecordingCommandProcessorBase
{
    public RemoteRecordingStopCommandProcessor(IDeviceSessionRegistry deviceSessionRegistry)
        : base(deviceSessionRegistry)
    {
    }

    protected override RemoteRecordingAction Action => RemoteRecordingAction.Stop;
}
