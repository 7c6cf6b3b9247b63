/*
 * Immutable record for a row linking an integer token to a device and an optional user, with an
 * optional generation time; Id and Version pass to RecordBase.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

public record DeviceParIdentityRecord(long Id, long Version, int IdentityToken, long DeviceId, long? UserId,
    DateTime? GenerationTime) : RecordBase(Id, Version)
{
    /// <summary>
    /// The property name differs from its column, which is token.
    /// </summary>
    [Column("token")] public int IdentityToken { get; init; } = IdentityToken;

    [Column("device_id")] public long DeviceId { get; init; } = DeviceId;

    [Column("user_id")] public long? UserId { get; init; } = UserId;

    [Column("generation_time")] public DateTime? GenerationTime { get; init; } = GenerationTime;
}
