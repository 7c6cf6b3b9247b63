using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

/// <summary>
/// Represents the data used to configure a static IP address on an ExEG.
/// </summary>
/// <param name="Ip">The IP address stored in an integer.</param>
/// <param name="Mask">The mask stored in an integer.</param>
[ComplexType]
public record StaticIpAddressConfig([property: Column("ip")] int Ip, [property: Column("mask")] int Mask)
{
    /// <summary>
    /// Sets the <c>gateway</c> column within the database if set.
    /// </summary>
    [Column("gateway")]
    public int? Gateway { get; set; } = null;

    /// <summary>
    /// Sets the <c>dns_server1</c> column within the database if set.
    /// </summary>
    [Column("dns_server1")]
    public int? DnsServer1 { get; set; } = null;

    /// <summary>
    /// Sets the <c>dns_server2</c> column within the database if set.
    /// </summary>
    [Column("dns_server2")]
    public int? DnsServer2 { get; set; } = null;
}
