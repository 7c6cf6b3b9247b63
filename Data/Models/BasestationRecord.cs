/*
 * Maps a base station row: base id and version plus uuid and is_local columns.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

public record BasestationRecord(
    long Id,
    long Version,
    [property: Column("uuid")] string Uuid,
    [property: Column("is_local")] bool IsLocal) : RecordBase(Id, Version);
