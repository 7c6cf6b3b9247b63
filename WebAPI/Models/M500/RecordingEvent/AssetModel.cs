/*
 * Describes one recorded file within a recording event: file name, extension, media type, size,
 * and a digital hash together with its hash type.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.M500.RecordingEvent
{
    public class AssetModel
    {
        public string? FileName { get; set; }

        public string? FileExtension { get; set; }

        public string? MediaType { get; set; }

        public long FileSize { get; set; }

        public string? DigitalHash { get; set; }

        public HashType DigitalHashType { get; set; }

    }
}
