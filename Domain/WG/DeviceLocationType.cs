/*
 * Kinds of location a device can report; Unknown is the zero default.
 */
namespace Minotor.Boundary.Domain.WG
{
    public enum DeviceLocationType
    {
        Unknown,
        TransferStation,
        UsbBase
    }
}
