using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Agent;

/// <summary>
/// A device that carries no assignment is unassigned; one whose assignment was made compatible here
/// (ASSIGN sets CompatibleAssignmentInfo) is compatible; any other assignment is incompatible.
/// </summary>
public class DeviceRoamingModeQualifier : IDeviceRoamingModeQualifier
{
    public DeviceRoamingMode Qualify(DeviceRegistration deviceRegistration)
    {
        if (deviceRegistration.Device?.AssignmentInfo == null)
        {
            return DeviceRoamingMode.Unassigned;
        }

        return deviceRegistration.CompatibleAssignmentInfo
            ? DeviceRoamingMode.Compatible
            : DeviceRoamingMode.Incompatible;
    }
}
