/*
 * Command asking a device to carry out a remote-recording action, which is wrapped in its payload.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class RemoteRecordingCommand : DeviceCommandMessage<RemoteRecordingCommandData>
    {
        public RemoteRecordingCommand(RemoteRecordingAction action) : base(
            new RemoteRecordingCommandData(action))
        {
        }
    }
}
