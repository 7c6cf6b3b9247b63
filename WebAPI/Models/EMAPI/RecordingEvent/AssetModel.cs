/*
 * Asset file description inside a recording event: name, extension, media type, file size and a
 * digital hash tagged with its hash type.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class AssetModel
{
    public string FileName { get; set; } = null!;

    public string FileExtension { get; set; } = null!;

    public string MediaType { get; set; } = null!;

    public long FileSize { get; set; }

    public string DigitalHash { get; set; } = null!;

    public HashType DigitalHashType { get; set; }
}
