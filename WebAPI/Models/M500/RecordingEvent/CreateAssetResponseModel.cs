/*
 * Returned after an asset is created: the recording event and asset identifiers as strings, the
 * file details, and the hash and hash type under Provider-prefixed names.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.M500.RecordingEvent
{
    public class CreateAssetResponseModel
    {
        public string? RecordingEventId { get; set; }
        public string? AssetId { get; set; }

        public string? Filename { get; set; }

        public string? FileExtension { get; set; }

        public string? MediaType { get; set; }

        public long FileSize { get; set; }

        public string? ProviderDigitalHash { get; set; }

        public HashType ProviderDigitalHashType { get; set; }
    }
}
