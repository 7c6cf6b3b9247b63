/*
 * Stores one Wi-Fi network entry of a vehicle network profile, with VehicleNetworkProfileId
 * linking it to its owner and Index held in the idx column.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

[ComplexType]
public record VehicleWifiNetworkRecord(long Index, long VehicleNetworkProfileId, byte[] Ssid, WifiKeyType KeyType, string KeyText, bool Hidden) {
	[Column("idx")]    public          long                     Index                  { get; init; } = Index;
	[Column("vehicle_network_profile_id")]
	public long                     VehicleNetworkProfileId { get; init; } = VehicleNetworkProfileId;
	[Column("ssid")]
	public byte[]                   Ssid                   { get; init; } = Ssid;
	[Column("key_type")]
	public WifiKeyType              KeyType                { get; init; } = KeyType;
	[Column("key_text")]
	public string                   KeyText                { get; init; } = KeyText;
	[Column("hidden")] public         bool                     Hidden                 { get; init; } = Hidden;

	/// <summary>
	/// This is not a positional parameter, so it stays null unless an initializer sets it, despite
	/// its non-nullable type.
	/// </summary>
	public VehicleNetworkProfileRecord VehicleNetworkProfile { get; init; }
}
