/*
 * Remote recording action for a device: start or stop.
 */
namespace Minotor.Boundary.WG.Messages
{
    public enum RemoteRecordingAction
    {
        Start,
        Stop
    }
}
