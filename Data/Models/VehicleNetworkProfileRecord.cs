/*
 * Holds one vehicle network profile: wireless radio and LAN settings mapped to named columns, plus
 * child Wi-Fi network and IP camera lists that have no column mapping.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

public record VehicleNetworkProfileRecord : RecordBase, IEquatable<VehicleNetworkProfileRecord?> {
	/// <summary>
	/// Only Id and Version go through the constructor to RecordBase; the other settings are set by
	/// object initializers.
	/// </summary>
	public VehicleNetworkProfileRecord(long Id, long Version)
		: base(Id, Version) { }

	[Column("wireless_radio_type")]
	public short      WirelessRadioType     { get; init; }
	[Column("wireless_radioipaddress")]
	public string?    WirelessRadioIpAddress { get; init; }
	[Column("wireless_radio_username")]
	public string?    WirelessRadioUsername { get; init; }
	[Column("wireless_radio_password")]
	public string?    WirelessRadioPassword { get; init; }
	[Column("lan_dhcp_enabled")]
	public bool       LanDhcpEnabled        { get; init; }
	[Column("lanipaddress")]
	public string?    LanIpAddress           { get; init; }
	[Column("lan_gateway")]
	public string?    LanGateway            { get; init; }
	[Column("lan_network_mask")]
	public string?    LanNetworkMask        { get; init; }
	[Column("uuid")]
	public Guid?      Uuid                  { get; init; }
	/// <summary>
	/// Record equality compares these lists with their own Equals, so profiles holding two separate
	/// List&lt;T&gt; instances are unequal even when the entries match.
	/// </summary>
	public IList<VehicleWifiNetworkRecord>?     Networks              { get; init; }
	public IList<VehicleNetworkProfileIpCameraRecord>? IpCameras             { get; init; }

	public void Deconstruct(out long Id, out long Version) {
		Id      = this.Id;
		Version = this.Version;
	}
}
