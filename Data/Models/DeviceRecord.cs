/*
 * Holds one row of the device table. The identifier, deletion, type, auto-upgrade flag and
 * assignment values are set once through the constructor. The foreign-key ids, their related
 * records, the config-change ordering fields and the serial number can be set at any time. Id and
 * Version are passed to RecordBase, and each member method first calls the RecordBase version. The
 * hand-written ToString, PrintMembers, Equals, GetHashCode and copy constructor replace the ones a
 * record would otherwise generate. Each of them names the same 21 properties, so all five must be
 * updated together when a property is added. Equality also compares the related records, so two
 * rows with equal foreign-key ids differ if only one has that relation loaded.
 */
using System;
using Minotor.Boundary.Domain;
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

/// <summary>
/// Record corresponding to a row in the Device Table.
/// </summary>
public record DeviceRecord : RecordBase
{
    /// <summary>
    /// Construct an instance.
    /// </summary>
    public DeviceRecord
    (
        long                     Id,
        long                     Version,
        string                   LongId,
        string                   ShortId,
        DeviceDeleted            Deleted,
        AuditDeviceType          DeviceType,
        bool                     FirmwareAutoUpgradeEnabled,
        DeviceAssignmentState    AssignmentState
    )
    : base(Id, Version)
    {
        // Only the six init-only properties are assigned here. Every settable property keeps its
        // default value until it is assigned: null for the ids, the related records, the change
        // time, the sequence number and the serial number.
        this.LongId = LongId;
        this.ShortId = ShortId;
        this.Deleted = Deleted;
        this.DeviceType = DeviceType;
        this.FirmwareAutoUpgradeEnabled = FirmwareAutoUpgradeEnabled;
        this.AssignmentState = AssignmentState;
    }

    /// <inheritdoc />
    protected override Type EqualityContract => typeof(DeviceRecord);

    /// <summary>
    /// Long Device Identifier.
    /// </summary>
    [Column("long_id")]
    public string LongId { get; init; }

    /// <summary>
    /// Short Device Identifier.
    /// </summary>
    [Column("short_id")]
    public string ShortId { get; init; }

    /// <summary>
    /// Deleted state of device.
    /// </summary>
    [Column("deleted")]
    public DeviceDeleted Deleted { get; init; }

    /// <summary>
    /// Device type.
    /// </summary>
    [Column("device_type")]
    public AuditDeviceType DeviceType { get; init; }

    /// <summary>
    /// Firmware Auto-upgrade enable flag for the device.
    /// </summary>
    [Column("firmware_auto_upgrade_enabled")]
    public bool FirmwareAutoUpgradeEnabled { get; init; }

    /// <summary>
    /// Assignment state for the device.
    /// </summary>
    [Column("assignment_state")]
    public DeviceAssignmentState AssignmentState { get; init; }

    /// <summary>
    /// Time of most recent change to vehicle configuration.
    /// </summary>
    [Column("vehicle_config_changed_time")]
    public DateTime? VehicleConfigChangedTime { get; set; }

    /// <summary>
    /// Sequence number specifying the order of vehicle config changes, which
    /// have the same VehicleConfigChangedTime.
    /// </summary>
    [Column("vehicle_config_change_sequence_number")]
    public int? VehicleConfigChangeSequenceNumber { get; set; }

    // Foreign key to DeviceProfile Id.
    /// <summary>
    /// Device profile.
    /// </summary>
    [Column("device_profile_id")]
    public long? DeviceProfileId { get; set; }

    /// <summary>
    /// Device profile.
    /// </summary>
    public DeviceProfileRecord? DeviceProfile { get; set; }

    // Foreign key to Vehicle Network Profile Id.
    /// <summary>
    /// Mobile network profile.
    /// </summary>
    [Column("vehicle_network_profile_id")]
    public long? VehicleNetworkProfileId { get; set; }

    /// <summary>
    /// Mobile network profile.
    /// </summary>
    public VehicleNetworkProfileRecord? VehicleNetworkProfile { get; set; }

    // Foreign key to User or Group.
    /// <summary>
    /// Assigned operator for the device.
    /// </summary>
    [Column("assigned_operator_id")]
    public long? AssignedOperatorId { get; set; }

    /// <summary>
    /// Assigned operator for the device.
    /// </summary>
    public UserOrGroupRecord? AssignedOperator { get; set; }

    // Foreign key to User or Group.
    /// <summary>
    /// Default owner for the device operating without assignment.
    /// </summary>
    [Column("assigned_default_owner_id")]
    public long? DefaultOwnerId { get; set; }

    /// <summary>
    /// Default owner for the device operating without assignment.
    /// </summary>
    public UserOrGroupRecord? DefaultOwner { get; set; }

    // Foreign key to WifiProfile Id.
    /// <summary>
    /// WiFi profile.
    /// </summary>
    [Column("wifi_profile_id")]
    public long? WifiProfileId { get; set; }

    /// <summary>
    /// WiFi profile.
    /// </summary>
    public WifiProfileRecord? WifiProfile { get; set; }

    /// <summary>
    /// Manufacturing serial number of the device.
    /// </summary>
    [Column("serial_number")]
    public string? SerialNumber { get; set; }

    // Foreign key to DeviceImage Id.
    /// <summary>
    /// Auto upgrade target image.
    /// </summary>
    [Column("firmware_auto_upgrade_target_id")]
    public long? FirmwareAutoUpgradeTargetId { get; set; }

    /// <summary>
    /// Auto upgrade target image.
    /// </summary>
    public DeviceImageRecord? FirmwareAutoUpgradeTarget { get; set; }

    /// <summary>
    /// Textual representation of the record and its members.
    /// </summary>
    public override string ToString()
    {
        // Builds text of the form "DeviceRecord { <base members>, LongId = ..., ShortId = ..., ...
        // FirmwareAutoUpgradeTarget = ... }", the same shape a record's generated ToString gives.
        var builder = new System.Text.StringBuilder();
        builder.Append("DeviceRecord");
        builder.Append(" { ");
        // PrintMembers is virtual, so a record derived from this one adds its own members through
        // its override. The space before the closing brace is written only when PrintMembers
        // reports that it printed something, and this type's version always reports true.
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// Records out of the box provide an override similar to the
    /// <see cref="ToString"/> override, allowing the user to override it and
    /// still obtain the automatically generated member serialization list.
    /// </summary>
    protected override bool PrintMembers(System.Text.StringBuilder builder)
    {
        // The separator depends on what RecordBase wrote. If it printed its members, a comma goes
        // between them and LongId; otherwise the list starts directly with LongId.
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }

        // LongId and ShortId are appended as strings, so a null value adds nothing to the text and
        // does not throw.
        builder.Append("LongId = ");
        builder.Append(this.LongId);
        builder.Append(", ShortId = ");
        builder.Append(this.ShortId);
        builder.Append(", Deleted = ");
        // Enum values print by their member name, or as the underlying number when the value
        // matches no defined member.
        builder.Append(this.Deleted.ToString());
        builder.Append(", DeviceType = ");
        builder.Append(this.DeviceType.ToString());
        builder.Append(", FirmwareAutoUpgradeEnabled = ");
        // Boolean values print as "True" or "False".
        builder.Append(this.FirmwareAutoUpgradeEnabled.ToString());
        builder.Append(", AssignmentState = ");
        builder.Append(this.AssignmentState.ToString());
        builder.Append(", VehicleConfigChangedTime = ");
        // Nullable values go through Nullable<T>.ToString, which returns an empty string when
        // there is no value. An unset change time therefore prints as "VehicleConfigChangedTime =
        // ,". A set time is formatted with the current culture.
        builder.Append(this.VehicleConfigChangedTime.ToString());
        builder.Append(", VehicleConfigChangeSequenceNumber = ");
        builder.Append(this.VehicleConfigChangeSequenceNumber.ToString());
        builder.Append(", DeviceProfileId = ");
        builder.Append(this.DeviceProfileId.ToString());
        // Related records are appended through Append(object), which calls their own ToString, so
        // their full member text is nested inside this record's text. A relation that is null
        // appends nothing, which looks the same as an empty string.
        builder.Append(", DeviceProfile = ");
        builder.Append(this.DeviceProfile);
        builder.Append(", VehicleNetworkProfileId = ");
        builder.Append(this.VehicleNetworkProfileId.ToString());
        builder.Append(", VehicleNetworkProfile = ");
        builder.Append(this.VehicleNetworkProfile);
        builder.Append(", AssignedOperatorId = ");
        builder.Append(this.AssignedOperatorId.ToString());
        builder.Append(", AssignedOperator = ");
        builder.Append(this.AssignedOperator);
        builder.Append(", DefaultOwnerId = ");
        builder.Append(this.DefaultOwnerId.ToString());
        builder.Append(", DefaultOwner = ");
        builder.Append(this.DefaultOwner);
        builder.Append(", WifiProfileId = ");
        builder.Append(this.WifiProfileId.ToString());
        builder.Append(", WifiProfile = ");
        builder.Append(this.WifiProfile);
        builder.Append(", SerialNumber = ");
        // SerialNumber is a string, so it is appended directly rather than through ToString as the
        // nullable numeric ids are. A null serial number appends nothing.
        builder.Append(this.SerialNumber);
        builder.Append(", FirmwareAutoUpgradeTargetId = ");
        builder.Append(this.FirmwareAutoUpgradeTargetId.ToString());
        builder.Append(", FirmwareAutoUpgradeTarget = ");
        builder.Append(this.FirmwareAutoUpgradeTarget);
        // Always returns true, so ToString always adds the space before the closing brace.
        return true;
    }

    /// <summary>
    /// Member-wise hash code with respect to the components of the
    /// EqualityContract.
    /// </summary>
    public override int GetHashCode()
        => ((((((((((((((((((((base.GetHashCode()
            * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.LongId))
            * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.ShortId))
            * -1521134295 + System.Collections.Generic.EqualityComparer<DeviceDeleted>.Default.GetHashCode(this.Deleted))
            * -1521134295 + System.Collections.Generic.EqualityComparer<AuditDeviceType>.Default.GetHashCode(this.DeviceType))
            * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this.FirmwareAutoUpgradeEnabled))
            * -1521134295 + System.Collections.Generic.EqualityComparer<DeviceAssignmentState>.Default.GetHashCode(this.AssignmentState))
            * -1521134295 + System.Collections.Generic.EqualityComparer<System.Nullable<System.DateTime>>.Default.GetHashCode(this.VehicleConfigChangedTime))
            * -1521134295 + System.Collections.Generic.EqualityComparer<System.Nullable<int>>.Default.GetHashCode(this.VehicleConfigChangeSequenceNumber))
            * -1521134295 + System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.GetHashCode(this.DeviceProfileId))
            * -1521134295 + System.Collections.Generic.EqualityComparer<DeviceProfileRecord?>.Default.GetHashCode(this.DeviceProfile))
            * -1521134295 + System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.GetHashCode(this.VehicleNetworkProfileId))
            * -1521134295 + System.Collections.Generic.EqualityComparer<VehicleNetworkProfileRecord?>.Default.GetHashCode(this.VehicleNetworkProfile))
            * -1521134295 + System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.GetHashCode(this.AssignedOperatorId))
            * -1521134295 + System.Collections.Generic.EqualityComparer<UserOrGroupRecord?>.Default.GetHashCode(this.AssignedOperator))
            * -1521134295 + System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.GetHashCode(this.DefaultOwnerId))
            * -1521134295 + System.Collections.Generic.EqualityComparer<UserOrGroupRecord?>.Default.GetHashCode(this.DefaultOwner))
            * -1521134295 + System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.GetHashCode(this.WifiProfileId))
            * -1521134295 + System.Collections.Generic.EqualityComparer<WifiProfileRecord?>.Default.GetHashCode(this.WifiProfile))
            * -1521134295 + System.Collections.Generic.EqualityComparer<string?>.Default.GetHashCode(this.SerialNumber))
            * -1521134295 + System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.GetHashCode(this.FirmwareAutoUpgradeTargetId))
            * -1521134295 + System.Collections.Generic.EqualityComparer<DeviceImageRecord?>.Default.GetHashCode(this.FirmwareAutoUpgradeTarget);

    /// <summary>
    /// Primary override member-wise equality check with respect to the components
    /// of the EqualityContract.
    /// </summary>
    public virtual bool Equals(DeviceRecord? other)
        => ReferenceEquals(this, other)
        || (base.Equals(other)
        && System.Collections.Generic.EqualityComparer<string>.Default.Equals(this.LongId, other!.LongId)
        && System.Collections.Generic.EqualityComparer<string>.Default.Equals(this.ShortId, other.ShortId)
        && System.Collections.Generic.EqualityComparer<DeviceDeleted>.Default.Equals(this.Deleted, other.Deleted)
        && System.Collections.Generic.EqualityComparer<AuditDeviceType>.Default.Equals(this.DeviceType, other.DeviceType)
        && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this.FirmwareAutoUpgradeEnabled, other.FirmwareAutoUpgradeEnabled)
        && System.Collections.Generic.EqualityComparer<DeviceAssignmentState>.Default.Equals(this.AssignmentState, other.AssignmentState)
        && System.Collections.Generic.EqualityComparer<System.Nullable<System.DateTime>>.Default.Equals(this.VehicleConfigChangedTime, other.VehicleConfigChangedTime)
        && System.Collections.Generic.EqualityComparer<System.Nullable<int>>.Default.Equals(this.VehicleConfigChangeSequenceNumber, other.VehicleConfigChangeSequenceNumber)
        && System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.Equals(this.DeviceProfileId, other.DeviceProfileId)
        && System.Collections.Generic.EqualityComparer<DeviceProfileRecord?>.Default.Equals(this.DeviceProfile, other.DeviceProfile)
        && System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.Equals(this.VehicleNetworkProfileId, other.VehicleNetworkProfileId)
        && System.Collections.Generic.EqualityComparer<VehicleNetworkProfileRecord?>.Default.Equals(this.VehicleNetworkProfile, other.VehicleNetworkProfile)
        && System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.Equals(this.AssignedOperatorId, other.AssignedOperatorId)
        && System.Collections.Generic.EqualityComparer<UserOrGroupRecord?>.Default.Equals(this.AssignedOperator, other.AssignedOperator)
        && System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.Equals(this.DefaultOwnerId, other.DefaultOwnerId)
        && System.Collections.Generic.EqualityComparer<UserOrGroupRecord?>.Default.Equals(this.DefaultOwner, other.DefaultOwner)
        && System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.Equals(this.WifiProfileId, other.WifiProfileId)
        && System.Collections.Generic.EqualityComparer<WifiProfileRecord?>.Default.Equals(this.WifiProfile, other.WifiProfile)
        && System.Collections.Generic.EqualityComparer<string?>.Default.Equals(this.SerialNumber, other.SerialNumber)
        && System.Collections.Generic.EqualityComparer<System.Nullable<long>>.Default.Equals(this.FirmwareAutoUpgradeTargetId, other.FirmwareAutoUpgradeTargetId)
        && System.Collections.Generic.EqualityComparer<DeviceImageRecord?>.Default.Equals(this.FirmwareAutoUpgradeTarget, other.FirmwareAutoUpgradeTarget));

    /// <summary>
    /// Clone protected copy constructor.
    /// </summary>
    protected DeviceRecord(DeviceRecord original)
        : base(original)
    {
        // Runs when a with expression clones this record. base(original) lets RecordBase copy Id
        // and Version before this constructor copies the properties below.
        this.LongId = original.LongId;
        this.ShortId = original.ShortId;
        this.Deleted = original.Deleted;
        this.DeviceType = original.DeviceType;
        this.FirmwareAutoUpgradeEnabled = original.FirmwareAutoUpgradeEnabled;
        this.AssignmentState = original.AssignmentState;

        // The settable properties must be copied here as well. Because this copy constructor is
        // written by hand, a with expression copies only what it assigns, and any property left
        // out would come back as its default value in the copy.
        this.VehicleConfigChangedTime = original.VehicleConfigChangedTime;
        this.VehicleConfigChangeSequenceNumber = original.VehicleConfigChangeSequenceNumber;
        this.DeviceProfileId = original.DeviceProfileId;
        this.DeviceProfile = original.DeviceProfile;
        this.VehicleNetworkProfileId = original.VehicleNetworkProfileId;
        this.VehicleNetworkProfile = original.VehicleNetworkProfile;
        this.AssignedOperatorId = original.AssignedOperatorId;
        this.AssignedOperator = original.AssignedOperator;
        this.DefaultOwnerId = original.DefaultOwnerId;
        this.DefaultOwner = original.DefaultOwner;
        this.WifiProfileId = original.WifiProfileId;
        this.WifiProfile = original.WifiProfile;
        this.SerialNumber = original.SerialNumber;
        this.FirmwareAutoUpgradeTargetId = original.FirmwareAutoUpgradeTargetId;
        // The copy order matches the order used in PrintMembers, Equals and GetHashCode. Keeping
        // all five lists in one order makes a property missing from any of them easy to spot.
        this.FirmwareAutoUpgradeTarget = original.FirmwareAutoUpgradeTarget;
    }
}
