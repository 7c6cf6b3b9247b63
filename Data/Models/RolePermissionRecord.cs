/*
 * Links one role, by its role_id column, to a single permission value.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.Data.Models;

public record RolePermissionRecord([property: Column("role_id")] long RoleId, [property: Column("permission")] Permission Permission)
{
    /// <summary>
    /// Nullable reference to the linked role, which may be unset even when RoleId holds a value.
    /// </summary>
    public RoleRecord? Role { get; set; }
}
