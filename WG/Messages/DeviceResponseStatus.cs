/*
 * Two-valued outcome of a device response: Success or Failure.
 */
namespace Minotor.Boundary.WG.Messages
{
    public enum DeviceResponseStatus
    {
        Success,
        Failure
    }
}
