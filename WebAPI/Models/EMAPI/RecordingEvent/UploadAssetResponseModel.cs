/*
 * Upload result pairing the asset id with its recording event asset status.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class UploadAssetResponseModel
{
    public string AssetId { get; set; } = null!;

    public RecordingEventAssetStatus Status { get; set; }
}
