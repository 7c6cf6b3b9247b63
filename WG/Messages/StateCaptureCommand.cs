/*
 * Command with no extra payload that asks a device to capture its state.
 */
namespace Minotor.Boundary.WG.Messages
{
    public class StateCaptureCommand : DeviceCommandMessage
    {
        public StateCaptureCommand() : base(DeviceCommandType.StateCapture)
        {
        }
    }
}
