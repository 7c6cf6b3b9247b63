/*
 * Asset creation request that the mutator maps to a RecordingEventAsset; RecordingEventId is
 * optional, and ResourceUri and StreamNumber add the resource location and the stream number to
 * the asset description.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class CreateAssetRequestModel
{
    public Guid? RecordingEventId { get; set; }

    public string FileName { get; set; } = null!;

    public string ResourceUri { get; set; } = null!;

    public string FileExtension { get; set; } = null!;

    public string MediaType { get; set; } = null!;

    public long FileSize { get; set; }

    public string DigitalHash { get; set; } = null!;

    public HashType DigitalHashType { get; set; }

    public int StreamNumber { get; set; }
}
