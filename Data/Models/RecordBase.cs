/*
 * Abstract base record mapping every derived record's id primary key and version column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

public abstract record RecordBase(
    [property: Column("id"), Key] long Id,
    [property: Column("version")] long Version
);
