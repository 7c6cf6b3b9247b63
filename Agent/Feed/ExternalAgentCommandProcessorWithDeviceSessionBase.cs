/*
 * Looks up the live device session for a command's Did before any device-specific work. With no
 * session or no socket, it answers errorNoDeviceConnection through the callback without throwing.
 * Otherwise it hands the command and session to the subclass.
 */
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.WG;
using System;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed
{
public abstract class ExternalAgentCommandProcessorWithDeviceSessionBase : ExternalAgentCommandProcessorBase<ExternalAgentCommandModel>
{
    public const string ErrorKeyErrorSendCommandToDevice = "errorSendCommandToDevice";
    private readonly IDeviceSessionRegistry _deviceSessionRegistry;

    protected ExternalAgentCommandProcessorWithDeviceSessionBase(IDeviceSessionRegistry deviceSessionRegistry)
    {
        _deviceSessionRegistry = deviceSessionRegistry;
    }

    protected override Task ProcessAsync(ExternalAgentCommandModel command,
        Action<ExternalAgentCommandResponseModel> onResponse)
    {
        // A null Id throws here, and the agent command loop then only logs the command, since it
        // cannot be answered.
        var commandId = command.Id.Value;
        var did = command.Did;

        var deviceSession = _deviceSessionRegistry.GetDeviceSessionByDid(did);
        // The null-conditional treats a missing session and a session without a socket the same
        // way.
        if (deviceSession?.WebSocketSession == null)
        {
            onResponse(ExternalAgentCommandResponseModel.GetFailure(commandId,
                new ErrorModel { ErrorKey = "errorNoDeviceConnection" }));
            // The failure has already been reported through the callback, so a completed task is
            // returned.
            return Task.CompletedTask;
        }

        return ProcessWithDeviceSessionAsync(command, deviceSession, onResponse);
    }

    protected abstract Task ProcessWithDeviceSessionAsync(ExternalAgentCommandModel command, DeviceSession deviceSession,
        Action<ExternalAgentCommandResponseModel> onResponse);
}
}
