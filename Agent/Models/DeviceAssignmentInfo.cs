/*
 * Immutable value object holding a device's assignment identifiers, compared field by field and
 * printed as a compact name='value' list. The constructor sets the two required Guids and four
 * optional Guids once, and nothing changes them afterwards. Equals, GetHashCode and the ==/!=
 * operators all use the same six fields, so equal instances also hash alike.
 */
using System.Text;

namespace Minotor.Boundary.Agent.Models;

public class DeviceAssignmentInfo
{
    public DeviceAssignmentInfo(
        Guid basestationUuid,
        Guid deviceProfileUuid,
        Guid? assignedOperatorUuid = null,
        Guid? defaultOwnerUuid = null,
        Guid? vehicleNetworkProfileUuid = null,
        Guid? wifiProfileUuid = null)
    {
        BasestationUuid = basestationUuid;
        DeviceProfileUuid = deviceProfileUuid;
        AssignedOperatorUuid = assignedOperatorUuid;
        DefaultOwnerUuid = defaultOwnerUuid;
        VehicleNetworkProfileUuid = vehicleNetworkProfileUuid;
        WifiProfileUuid = wifiProfileUuid;
    }

    public Guid BasestationUuid { get; }
    public Guid DeviceProfileUuid { get; }
    public Guid? AssignedOperatorUuid { get; }
    public Guid? DefaultOwnerUuid { get; }
    public Guid? VehicleNetworkProfileUuid { get; }
    public Guid? WifiProfileUuid { get; }

    /// <summary>
    /// A subclass instance never equals a base instance, even when every field matches; after the
    /// type check the cast below cannot fail.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((DeviceAssignmentInfo)obj);
    }

    public override int GetHashCode() =>
        HashCode.Combine(BasestationUuid, DeviceProfileUuid, AssignedOperatorUuid, DefaultOwnerUuid, VehicleNetworkProfileUuid,
                         WifiProfileUuid);

    /// <summary>
    /// The required Guids always print because they are never null, even when empty; optional ones
    /// print only when set, e.g. "BasestationUuid='…', DeviceProfileUuid='…'" when no optional
    /// value is set.
    /// </summary>
    public override string ToString()
    {
        var sb = new StringBuilder();
        AppendIfDefined(sb, nameof(BasestationUuid), BasestationUuid);
        AppendIfDefined(sb, nameof(DeviceProfileUuid), DeviceProfileUuid);
        AppendIfDefined(sb, nameof(AssignedOperatorUuid), AssignedOperatorUuid);
        AppendIfDefined(sb, nameof(DefaultOwnerUuid), DefaultOwnerUuid);
        AppendIfDefined(sb, nameof(VehicleNetworkProfileUuid), VehicleNetworkProfileUuid);
        AppendIfDefined(sb, nameof(WifiProfileUuid), WifiProfileUuid);

        return sb.ToString();
    }

    /// <summary>
    /// Static object.Equals returns true for two nulls and false for one null; otherwise it calls
    /// the overridden Equals.
    /// </summary>
    public static bool operator ==(DeviceAssignmentInfo? left, DeviceAssignmentInfo? right) => Equals(left, right);

    public static bool operator !=(DeviceAssignmentInfo? left, DeviceAssignmentInfo? right) => !Equals(left, right);

    /// <summary>
    /// Nullable Guid == treats two nulls as equal and null against a value as unequal.
    /// </summary>
    protected bool Equals(DeviceAssignmentInfo other) =>
        Equals(BasestationUuid, other.BasestationUuid) && Equals(DeviceProfileUuid, other.DeviceProfileUuid) &&
        AssignedOperatorUuid == other.AssignedOperatorUuid && DefaultOwnerUuid == other.DefaultOwnerUuid &&
        VehicleNetworkProfileUuid == other.VehicleNetworkProfileUuid && WifiProfileUuid == other.WifiProfileUuid;

    /// <summary>
    /// The separator goes only before the second and later entries, so the output has no leading
    /// comma.
    /// </summary>
    private static void AppendIfDefined(StringBuilder sb, string name, Guid? value)
    {
        if (value is not null)
        {
            if (sb.Length > 0)
            {
                sb.Append(", ");
            }
            sb.Append($"{name}='{value}'");
        }
    }
}
