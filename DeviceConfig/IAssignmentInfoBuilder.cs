/*
 * Contract for building assignment info for a device from its type, assignment state, profile id
 * and vehicle association time; the owner, operator, vehicle network profile and Wi-Fi profile ids
 * are optional.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.DeviceConfig
{
    public interface IAssignmentInfoBuilder
    {
        AssignmentInfoBase Build(
            AuditDeviceType deviceType,
            DeviceAssignmentState assignmentState,
            Guid deviceProfileUuid,
            DateTime vehicleAssociationChangedTime,
            Guid? defaultOwnerUuid = null,
            Guid? assignedOperatorUuid = null,
            Guid? vehicleNetworkProfileUuid = null,
            Guid? wifiProfileUuid = null);
    }
}
