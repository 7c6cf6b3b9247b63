using Minotor.Boundary.Clients;
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Services.M500;

/// <summary>
/// Temporary device id provider
/// </summary>
public class DummyDeviceIdProvider : IDeviceIdProvider
{
    /// <summary>
    /// Returns a new random Guid on each call, so ids are not stable for the same device.
    /// </summary>
    public Guid GetDeviceId(Device device)
    {
        return Guid.NewGuid();
    }
}
