/*
 * Immutable description of one recorded file: name, extension, media type, size, and a digital
 * hash stored together with its hash type.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class RecordingEventAsset
    {
        /// <summary>
        /// Delegates to the full constructor with a new random Guid as the Id.
        /// </summary>
        public RecordingEventAsset(
            string fileName,
            string fileExtension,
            string mediaType,
            long fileSize,
            string digitalHash,
            HashType digitalHashType)
            : this(Guid.NewGuid(), fileName, fileExtension, mediaType, fileSize, digitalHash, digitalHashType)
        {
        }

        public RecordingEventAsset(
            Guid id,
            string fileName,
            string fileExtension,
            string mediaType,
            long fileSize,
            string digitalHash,
            HashType digitalHashType)
        {
            Id = id;
            FileName = fileName;
            FileExtension = fileExtension;
            MediaType = mediaType;
            FileSize = fileSize;
            // DigitalHash and DigitalHashType are stored as a pair, and neither one is checked
            // against the other here.
            DigitalHash = digitalHash;
            DigitalHashType = digitalHashType;
        }

        public Guid Id { get; }

        public string FileName { get; }

        public string FileExtension { get; }

        public string MediaType { get; }

        public long FileSize { get; }

        public string DigitalHash { get; }

        public HashType DigitalHashType { get; }
    }
}
