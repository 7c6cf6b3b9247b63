/*
 * Extends the base assignment data with an optional Wi-Fi profile and an optional operator, and
 * gives the type value equality plus an ordered list of the entity ids it references. Equals,
 * GetHashCode and both operators agree on the same members.
 */
namespace Minotor.Boundary.Domain.WG;

public class BwcAssignmentInfo : AssignmentInfoBase
{
    public BwcAssignmentInfo(DeviceAssignmentState assignmentState,
        Guid deviceProfileUuid,
        DateTime? vehicleAssociationChangedTime,
        Guid? wifiProfileUuid = null,
        Guid? assignedOperatorUuid = null) : base(assignmentState, deviceProfileUuid)
    {
        WifiProfileUuid = wifiProfileUuid;
        AssignedOperatorUuid = assignedOperatorUuid;
        VehicleAssociationChangedTime = vehicleAssociationChangedTime;
    }

    /// <summary>
    /// Only an object of exactly this runtime type can match, so a derived instance never equals
    /// this one, even with identical values.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((BwcAssignmentInfo)obj);
    }

    public override int GetHashCode()
    {
        // Hashes the same members that the typed Equals compares, so equal objects always produce
        // equal hash codes.
        return HashCode.Combine(base.GetHashCode(), WifiProfileUuid);
    }

    public static bool operator ==(BwcAssignmentInfo? left, BwcAssignmentInfo? right)
    {
        // The static object.Equals handles null on either side before it calls the virtual Equals,
        // so two nulls are equal and a single null is not.
        return Equals(left, right);
    }

    public static bool operator !=(BwcAssignmentInfo? left, BwcAssignmentInfo? right)
    {
        return !Equals(left, right);
    }

    protected bool Equals(BwcAssignmentInfo other)
    {
        // Equality is the base comparison plus WifiProfileUuid, and Nullable<Guid>.Equals treats
        // two nulls as equal.
        return base.Equals(other) && WifiProfileUuid.Equals(other.WifiProfileUuid);
    }

    /// <summary>
    /// Pairs each entity flag with its id in a fixed order of four, and an id may be null when that
    /// entity is not set.
    /// </summary>
    protected override IList<(AssignmentEntityFlags, Guid?)> GetEntityIds() =>
        new List<(AssignmentEntityFlags, Guid?)>
        {
            (AssignmentEntityFlags.Basestation, BasestationUuid),
            (AssignmentEntityFlags.AssignedOperator, AssignedOperatorUuid),
            (AssignmentEntityFlags.DeviceProfile, DeviceProfileUuid),
            (AssignmentEntityFlags.WifiProfile, WifiProfileUuid)
        };
}
