/*
 * Maps one IP camera of a vehicle network profile, with its address, credentials and stream
 * settings, while Id and Version are passed to RecordBase.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

public record VehicleNetworkProfileIpCameraRecord ( 
    long Id, 
    long Version) 
    : RecordBase(Id, Version) {

    /// <summary>
    /// Number of this camera within its profile.
    /// </summary>
    [Column("ordinal_number")]
    public int OrdinalNumber { get; init; }

    [Column("device_type")]
    public AuditDeviceType DeviceType { get; init; }

    [Column("ip_address")]
    public string? IpAddress { get; init; }

    [Column("username")]
    public string? Username { get; init; }

    [Column("password")]
    public string? Password { get; init; }

    /// <summary>
    /// Nullable, so a camera may have no stream port set.
    /// </summary>
    [Column("stream_port")]
    public int? StreamPort { get; init; }

    [Column("stream_uri")]
    public string? StreamUri { get; init; }

    /// <summary>
    /// Foreign key for the VehicleNetworkProfile navigation below, which is nullable although this
    /// id is not.
    /// </summary>
    [Column("vehicle_network_profile_id")]
    public long VehicleNetworkProfileId { get; init; }

    public VehicleNetworkProfileRecord? VehicleNetworkProfile { get; init; }
}
