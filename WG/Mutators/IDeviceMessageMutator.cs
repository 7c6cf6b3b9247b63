/*
 * Turns a string value from a device message into a SessionCapability.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WG.Mutators
{
    public interface IDeviceMessageMutator
    {
        SessionCapability ParseSessionCapability(string value);
    }
}
