/*
 * Asset creation reply that the mutator builds from a RecordingEventAsset; RecordingEventId is
 * written after mapping from a Guid, so it holds the string form of that Guid.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class CreateAssetResponseModel
{
    public string RecordingEventId { get; set; } = null!;

    public string AssetId { get; set; } = null!;

    public string Filename { get; set; } = null!;

    public string FileExtension { get; set; } = null!;

    public string MediaType { get; set; } = null!;

    public long FileSize { get; set; }

    public string ProviderDigitalHash { get; set; } = null!;

    public HashType ProviderDigitalHashType { get; set; }
}
