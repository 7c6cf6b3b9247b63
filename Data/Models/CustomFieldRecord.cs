/*
 * Maps a custom field definition row; positional members are fixed at construction, while optional
 * columns such as display name, timeout and input type stay settable properties.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

/// <summary>
/// Type is a raw int, while FieldType uses the CustomFieldType enum.
/// </summary>
public record CustomFieldRecord(
    long Id,
    long Version,
    [property: Column("type")] int Type,
    [property: Column("field_type")] CustomFieldType FieldType,
    [property: Column("name")] string Name,
    [property: Column("list_position")] int ListPosition) : RecordBase(Id, Version)
{
    [Column("display_name")]
    public string? DisplayName { get; set; }

    [Column("mandatory")]
    public bool Mandatory { get; set; }

    [Column("timeout")]
    public int? Timeout { get; set; }

    [Column("is_event_tag")]
    public bool IsEventTag { get; set; }

    [Column("is_event_category")]
    public bool IsEventCategory { get; set; }

    [Column("config")]
    public string? Config { get; set; }

    [Column("input_type")]
    public FieldInputType? InputType { get; set; }

    [Column("default_value_text")]
    public string? DefaultValueText { get; set; }

    /// <summary>
    /// Deleted is false unless set, like the other bool flags.
    /// </summary>
    [Column("deleted")]
    public bool Deleted { get; set; }
}
