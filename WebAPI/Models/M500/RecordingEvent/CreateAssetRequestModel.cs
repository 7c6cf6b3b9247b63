/*
 * Request to create an asset: an optional recording event Guid, file name, extension, media type
 * and size, a resource URI, a digital hash with its type, and a stream number. Because
 * RecordingEventId is nullable, the body may omit it.
 */
using Minotor.Boundary.Domain.WG;
using System;

namespace Minotor.Boundary.WebAPI.Models.M500.RecordingEvent
{
    public class CreateAssetRequestModel
    {
        public Guid? RecordingEventId { get; set; }

        public string? FileName { get; set; }

        public string? ResourceUri { get; set; }

        public string? FileExtension { get; set; }

        public string? MediaType { get; set; }

        public long FileSize { get; set; }

        public string? DigitalHash { get; set; }

        public HashType DigitalHashType { get; set; }

        public int StreamNumber { get; set; }
    }
}
