/*
 * Maps one Wi-Fi network entry of a user as an EF Core owned type, where Index tells apart several
 * entries belonging to the same user.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace Minotor.Boundary.Data.Models;

[Owned]
public record UserWifiNetworksRecord ( 
    [property: Column("pss_user_id")] 
    long UserId, 
    [property: Column("idx")]
    int Index) {

    public UserOrGroupRecord UserOrGroup { get; set; }
    /// <summary>
    /// Network settings and the static IP configuration travel with this entry.
    /// </summary>
    public WifiNetwork Network { get; set; }
    public StaticIpAddressConfig StaticIpAddressConfig { get; set; }
};
