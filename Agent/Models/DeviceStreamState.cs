/*
 * Whether a device's live stream is available; available is the zero value.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum DeviceStreamState
    {
        available,
        unavailable
    }
}
