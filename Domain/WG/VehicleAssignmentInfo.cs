/*
 * Extends the base assignment data with a vehicle network profile, a required assigned operator
 * and an optional default owner. It gives the type value equality plus an ordered list of the
 * entity ids it references, and Equals, GetHashCode and both operators agree on the same members.
 */
namespace Minotor.Boundary.Domain.WG;

public class VehicleAssignmentInfo : AssignmentInfoBase
{
    /// <summary>
    /// assignedOperatorUuid is a plain Guid, so AssignedOperatorUuid always receives a value, which
    /// may be Guid.Empty.
    /// </summary>
    public VehicleAssignmentInfo(DeviceAssignmentState assignmentState,
        Guid deviceProfileUuid,
        Guid vehicleNetworkProfileUuid,
        Guid assignedOperatorUuid,
        DateTime? vehicleAssociationChangedTime,
        Guid? defaultOwnerUuid = null) : base(assignmentState, deviceProfileUuid)
    {
        VehicleNetworkProfileUuid = vehicleNetworkProfileUuid;
        DefaultOwnerUuid = defaultOwnerUuid;
        AssignedOperatorUuid = assignedOperatorUuid;
        VehicleAssociationChangedTime = vehicleAssociationChangedTime;
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Only an object of exactly this runtime type can match, so a derived instance never
        // equals this one.
        if (obj.GetType() != GetType()) return false;
        return Equals((VehicleAssignmentInfo)obj);
    }

    public override int GetHashCode()
    {
        // Hashes the same members that the typed Equals compares, which keeps equal objects on
        // equal hash codes.
        return HashCode.Combine(base.GetHashCode(), VehicleNetworkProfileUuid, DefaultOwnerUuid);
    }

    public static bool operator ==(VehicleAssignmentInfo? left, VehicleAssignmentInfo? right)
    {
        // The static object.Equals returns true for two nulls and false for one null before it
        // calls the virtual Equals.
        return Equals(left, right);
    }

    public static bool operator !=(VehicleAssignmentInfo? left, VehicleAssignmentInfo? right)
    {
        return !Equals(left, right);
    }

    protected bool Equals(VehicleAssignmentInfo other)
    {
        // Two instances whose DefaultOwnerUuid values are both null count as equal on that member.
        return base.Equals(other) &&
               VehicleNetworkProfileUuid.Equals(other.VehicleNetworkProfileUuid) &&
               DefaultOwnerUuid.Equals(other.DefaultOwnerUuid);
    }
    
    /// <summary>
    /// Lists five pairs in a fixed order, and the DefaultOwner id is null unless it was passed to
    /// the constructor.
    /// </summary>
    protected override IList<(AssignmentEntityFlags, Guid?)> GetEntityIds() =>
        new List<(AssignmentEntityFlags, Guid?)>
        {
            (AssignmentEntityFlags.Basestation, BasestationUuid),
            (AssignmentEntityFlags.DefaultOwner, DefaultOwnerUuid),
            (AssignmentEntityFlags.AssignedOperator, AssignedOperatorUuid),
            (AssignmentEntityFlags.DeviceProfile, DeviceProfileUuid),
            (AssignmentEntityFlags.VehicleNetworkProfile, VehicleNetworkProfileUuid)
        };
}
