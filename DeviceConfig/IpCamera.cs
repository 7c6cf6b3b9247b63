/*
 * Connection details for one IP camera, all fixed at construction, with DeviceType taken from the
 * Domain.WG namespace.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.DeviceConfig;

public class IpCamera
{
    public int OrdinalNumber { get; init; }
    public DeviceType DeviceType { get; init; }
    public string IpAddress { get; init; }
    public string Username { get; init; }
    public string Password { get; init; }
    public string StreamUri { get; init; }
    public int StreamPort { get; init; }
}
