/*
 * Pairs an asset identifier with its recording-event asset status from the domain enum.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.M500.RecordingEvent
{
    public class AssetStatusModel
    {
        public string AssetId { get; set; }
        public RecordingEventAssetStatus Status { get; set; }
    }
}
