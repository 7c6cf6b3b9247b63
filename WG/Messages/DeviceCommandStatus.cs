/*
 * Command status for device messages; only a None value exists.
 */
namespace Minotor.Boundary.WG.Messages
{
    public enum DeviceCommandStatus
    {
        None
    }
}
