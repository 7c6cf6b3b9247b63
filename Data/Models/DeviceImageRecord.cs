/*
 * Maps a device image row with its revision, type and version data, an optional link to an
 * attached file and an optional deletion timestamp.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

public record DeviceImageRecord(
    long Id,
    long Version,
    [property: Column("hw_revisions")] string HwRevisions,
    [property: Column("image_id")] string ImageId,
    [property: Column("image_type")] DeviceImageType ImageType,
    [property: Column("image_version")] string ImageVersion,
    [property: Column("is_default")] bool IsDefault,
    [property: Column("name")] string Name) : RecordBase(Id, Version)
{
    [Column("attached_file_id")]
    public long? AttachedFileId { get; set; }

    /// <summary>
    /// Related file for AttachedFileId; unlike the column properties, it has no Column attribute.
    /// </summary>
    public AttachedFileRecord? AttachedFile { get; set; }

    [Column("deletion_time_stamp")]
    public DateTime? DeletionTimestamp { get; set; }
}
