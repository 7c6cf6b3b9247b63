/*
 * Describes a Wi-Fi network's connection settings: SSID as raw bytes, security mode, optional
 * identity and key text, and the Ignore24xxMhz and Ignore5xxxMhz flags.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

[ComplexType]
public record WifiNetwork(byte[] Ssid, WifiSecurity Security, string? AuthIdentity, WifiKeyType KeyType, string? KeyText, bool Ignore24xxMhz, bool Ignore5xxxMhz) {
	/// <summary>
	/// Ssid is an array, so record equality compares array references, not bytes; two networks with
	/// the same SSID in separate arrays are unequal.
	/// </summary>
	[Column("ssid")]    public  byte[]           Ssid          { get; init; } = Ssid;
	[Column("security")]
	public  WifiSecurity     Security      { get; init; } = Security;
	[Column("auth_identity")]
	public  string?          AuthIdentity  { get; init; } = AuthIdentity;
	[Column("key_type")]
	public  WifiKeyType      KeyType       { get; init; } = KeyType;
	[Column("key_text")]
	public  string?          KeyText       { get; init; } = KeyText;
	[Column("ignore24xx_mhz")]
	public  bool             Ignore24xxMhz { get; init; } = Ignore24xxMhz;
	[Column("ignore5xxx_mhz")]
	public  bool             Ignore5xxxMhz { get; init; } = Ignore5xxxMhz;
}
