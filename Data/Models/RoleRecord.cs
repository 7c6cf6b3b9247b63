/*
 * Describes a role as a record whose Name maps to the "name" column, linked to lists of user-role
 * and role-permission records.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models
{
    public record RoleRecord(
        long Id,
        long Version,
        [property: Column("name")] string Name)
        : RecordBase(Id,
                     Version)
    {
        /// <summary>
        /// Starts null despite its non-nullable type, as does Permissions, so assign it before
        /// reading.
        /// </summary>
        public IList<UserRoleRecord> Users { get; set; } = null!;

        public IList<RolePermissionRecord> Permissions { get; set; } = null!;
    }
}
