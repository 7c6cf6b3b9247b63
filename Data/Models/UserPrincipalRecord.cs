/*
 * Maps one row linking a user to a principal, both UserOrGroupRecord entities, through their two
 * ids.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

public record UserPrincipalRecord ( 
    [property: Column("user_id")] 
    long UserId, 
    [property: Column("principal_id")]
    long PrincipalId) {
    
    /// <summary>
    /// Pairs by name with UserId, and Principal below with PrincipalId.
    /// </summary>
    public UserOrGroupRecord User { get; set; }
    public UserOrGroupRecord Principal { get; set; }
};
