/*
 * Reports an uploaded asset's identifier and its recording-event asset status from the domain
 * enum.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.M500.RecordingEvent
{
    public class UploadAssetResponseModel
    {
        public string? AssetId { get; set; }
        public RecordingEventAssetStatus Status { get; set; }
    }
}
