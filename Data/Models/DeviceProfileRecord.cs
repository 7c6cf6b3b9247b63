/*
 * Record for a device profile row whose Id and Version pass to RecordBase, while every other
 * column is a settable property mapped by its Column attribute.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

public record DeviceProfileRecord(long Id, long Version) : RecordBase(Id, Version)
{
    [Column("deletion_time_stamp")] public DateTime? DeletionTimestamp { get; set; }

    [Column("family")] public short Family { get; set; }

    [Column("global_version")] public int GlobalVersion { get; set; }

    /// <summary>
    /// The null! initializer keeps the non-nullable type but leaves Name null until it is assigned.
    /// </summary>
    [Column("name")] public string Name { get; set; } = null!;

    [Column("priority")] public int Priority { get; set; }

    [Column("uuid")] public Guid Uuid { get; set; }

    [Column("configuration")] public string? Configuration { get; set; } = null!;
}
