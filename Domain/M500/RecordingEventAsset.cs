/*
 * Immutable description of one recorded file: name, extension, media type, size and a digital hash
 * with its HashType.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Domain.M500;

public class RecordingEventAsset
{
    /// <summary>
    /// Stores every argument exactly as passed, with no checks on names, size or hash.
    /// </summary>
    public RecordingEventAsset(Guid id, string fileName, string fileExtension, string mediaType, long fileSize, string digitalHash, HashType digitalHashType)
    {
        Id = id;
        FileName = fileName;
        FileExtension = fileExtension;
        MediaType = mediaType;
        FileSize = fileSize;
        DigitalHash = digitalHash;
        DigitalHashType = digitalHashType;
    }

    /// <summary>
    /// Same as the full constructor, with a fresh random Id.
    /// </summary>
    public RecordingEventAsset(string fileName, string fileExtension, string mediaType, long fileSize, string digitalHash, HashType digitalHashType)
        : this(Guid.NewGuid(), fileName, fileExtension, mediaType, fileSize, digitalHash, digitalHashType)
    {
    }

    public Guid Id { get; }
    public string FileName { get; }
    public string FileExtension { get; }
    public string MediaType { get; }

    public long FileSize { get; }
    /// <summary>
    /// The hash is kept as a string and is meant to be read together with DigitalHashType.
    /// </summary>
    public string DigitalHash { get; }
    public HashType DigitalHashType { get; }
}
