/*
 * Maps an attached file row: base id and version plus a nullable size column.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

public record AttachedFileRecord(long Id, long Version) : RecordBase(Id, Version)
{
    [Column("size")]
    public long? Size { get; set; }
}
