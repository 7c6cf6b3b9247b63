/*
 * Maps a join row assigning one role to a user or group, holding both ids plus navigations to
 * each.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

public record UserRoleRecord ( 
    [property: Column("pss_user_id")] 
    long UserId, 
    [property: Column("pss_role_id")]
    long RoleId) {

    public UserOrGroupRecord User { get; set; }

    /// <summary>
    /// Matched to RoleId by EF Core naming convention.
    /// </summary>
    public RoleRecord Role { get; set; }
};
