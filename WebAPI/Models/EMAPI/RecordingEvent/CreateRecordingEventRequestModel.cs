/*
 * Full recording event description that the mutator maps to a RecordingEvent in one call, nesting
 * assets, streams, tags, bookmarks and snapshots.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

public class CreateRecordingEventRequestModel
{
    public AssetModel[] Assets { get; set; } = null!;

    public string DeviceGuid { get; set; } = null!;

    public string DeviceId { get; set; } = null!;

    public string OfficerId { get; set; } = null!;

    public long PostEvent { get; set; }

    public long PreEvent { get; set; }

    public string Reid { get; set; } = null!;

    public string SerialNumber { get; set; } = null!;

    /// <summary>
    /// Start and stop times arrive as strings, with TimeZone given separately, and this model does
    /// not parse them.
    /// </summary>
    public string StartDatetime { get; set; } = null!;

    public string StopDatetime { get; set; } = null!;

    public StreamModel[] Streams { get; set; } = null!;

    public string SubstationId { get; set; } = null!;

    public RecordingEventTagModel[] Tags { get; set; } = null!;

    public RecordingEventBookmarkModel[] Bookmarks { get; set; } = null!;

    public RecordingEventSnapshotModel[] Snapshots { get; set; } = null!;

    public string TimeZone { get; set; } = null!;

    /// <summary>
    /// The sender supplies the totals; this model does not compute them from Assets or Streams.
    /// </summary>
    public long TotalEventSize { get; set; }

    public int TotalFiles { get; set; }

    /// <summary>
    /// Each stream carries its own asset list and byte size, apart from the top-level Assets.
    /// </summary>
    public class StreamModel
    {
        public AssetModel[] Assets { get; set; } = null!;

        public string Name { get; set; } = null!;

        public long SizeInBytes { get; set; }

        public int StreamNumber { get; set; }
    }
}
