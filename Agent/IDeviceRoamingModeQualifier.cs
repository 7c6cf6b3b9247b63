/*
 * Contract that classifies a device registration as unassigned, compatible or incompatible.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Agent;

public interface IDeviceRoamingModeQualifier
{
    DeviceRoamingMode Qualify(DeviceRegistration deviceRegistration);
}
