/*
 * Remote-recording payload; the action is fixed at construction and sent with command type
 * RemoteRecording.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class RemoteRecordingCommandData : DeviceCommandData
    {
        public RemoteRecordingCommandData(RemoteRecordingAction action) : base(DeviceCommandType.RemoteRecording)
        {
            Action = action;
        }
        
        public RemoteRecordingAction Action { get; }
    }
}
