/*
 * Holds three per-network permission flags for streaming, uploading and docking, each copied from
 * its positional parameter into an init property with its own column name.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Minotor.Boundary.Data.Models;

[ComplexType]
public record WifiNetworkBehaviour(bool StreamingEnabled, bool UploadEnabled, bool DockingAllowed) {
	[Column("streaming_enabled")] public bool StreamingEnabled { get; init; } = StreamingEnabled;
	[Column("upload_enabled")]
	public bool UploadEnabled   { get; init; } = UploadEnabled;
	[Column("docking_allowed")]
	public bool DockingAllowed  { get; init; } = DockingAllowed;
}
