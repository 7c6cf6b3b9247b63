using System.Threading.Tasks;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using System;

namespace Minotor.Boundary.Agent.Feed;

/// <summary>
/// Sends a start or stop recording action to the device and reports success once it is sent,
/// without waiting for the device to reply.
/// </summary>
public abstract class RemoteRecordingCommandProcessorBase : ExternalAgentCommandProcessorWithDeviceSessionBase
{
    protected abstract RemoteRecordingAction Action { get; }

    protected RemoteRecordingCommandProcessorBase(IDeviceSessionRegistry deviceSessionRegistry)
        : base(deviceSessionRegistry)
    {
    }

    protected override async Task ProcessWithDeviceSessionAsync(ExternalAgentCommandModel command, DeviceSession deviceSession, Action<ExternalAgentCommandResponseModel> onResponse)
    {
        var commandId = command.Id.Value;

        // A failed send throws and is answered as a failure by the feed processor.
        await deviceSession.WebSocketSession.SendMessageAsync(new RemoteRecordingCommand(Action));

        // Success here means only that the message was sent.
        onResponse(ExternalAgentCommandResponseModel.GetSuccess(commandId));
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
