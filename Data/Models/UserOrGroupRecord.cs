using System.ComponentModel.DataAnnotations.Schema;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.Data.Models;

/// <summary>
/// Represents a row in the <c>pss_user</c> table within the database.
/// </summary>
/// <param name="Id">Unique identifier of the row.</param>
/// <param name="Version">Version number for OCC purposes.</param>
/// <param name="Username">The name the user logs in with.</param>
/// <param name="Type">The <see cref="UserType"/>.</param>
/// <param name="DisplayName">The name displayed on the user interface.</param>
/// <param name="State">The <see cref="UserState"/>.</param>
/// <param name="Uuid">The UUID of the user.</param>
public record UserOrGroupRecord(
    long Id,
    long Version,
    [property: Column("username")] string? Username,
    [property: Column("type")] UserType Type,
    [property: Column("display_name")] string? DisplayName,
    [property: Column("state")] UserState State,
    [property: Column("uuid")] Guid Uuid) : RecordBase(Id, Version)
{
    /// <summary>
    /// Sets the associated <see cref="UserPrincipalRecord"/> row referenced by this <see cref="UserOrGroupRecord"/>, if retrieved from the database.
    /// </summary>
    public IList<UserPrincipalRecord>?    Users { get; set; } = null;

    /// <summary>
    /// Sets the associated <see cref="UserPrincipalRecord"/> row that references this <see cref="UserOrGroupRecord"/>, if retrieved from the database.
    /// </summary>
    public IList<UserPrincipalRecord>?          Principals { get; set; } = null;

    /// <summary>
    /// Sets the associated <see cref="UserRoleRecord"/> row referenced by this <see cref="UserOrGroupRecord"/>, if retrieved from the database.
    /// </summary>
    public IList<UserRoleRecord>?               Roles { get; set; } = null;

    /// <summary>
    /// Sets the associated <see cref="OfficerPreferencesRecord"/> row referenced by this <see cref="UserOrGroupRecord"/>, if retrieved from the database.
    /// </summary>
    public OfficerPreferencesRecord?            OfficerPreferences { get; set; } = null;

    /// <summary>
    /// Sets the associated <see cref="UserWifiNetworksRecord"/> row referenced by this <see cref="UserOrGroupRecord"/>, if retrieved from the database.
    /// </summary>
    public IList<UserWifiNetworksRecord>? WifiNetworks { get; set; } = null;
    
    /// <summary>
    /// Sets the associated <see cref="UserRfidRecord"/> row referenced by this <see cref="UserOrGroupRecord"/>, if retrieved from the database.
    /// </summary>
    public IList<UserRfidRecord>?               RfidIds { get; set; } = null;
}
