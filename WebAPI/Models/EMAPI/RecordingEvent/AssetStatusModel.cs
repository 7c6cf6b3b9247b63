/*
 * Pairs an asset id with its recording event asset status.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class AssetStatusModel
{
    public string AssetId { get; set; } = null!;

    public RecordingEventAssetStatus Status { get; set; }
}
