/*
 * Owned Entity Framework Core type tying a Wi-Fi profile to a network at a numbered position.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace Minotor.Boundary.Data.Models;

[Owned]
public record WifiProfileNetworkRecord(
    [property: Column("wifi_profile_id")] long WifiProfileId,
    [property: Column("idx")] int Index)
{
    /// <summary>
    /// These navigations stay null unless set or loaded.
    /// </summary>
    public WifiProfileRecord? WifiProfile { get; set; }
    public WifiNetwork? Network { get; set; }
    public WifiNetworkBehaviour? Behaviour { get; set; }
}
