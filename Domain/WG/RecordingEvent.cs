/*
 * Carries the metadata of one recording event from a device: identity, officer, timing, sizes, and
 * the lists of assets, streams, tags, bookmarks and snapshots.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class RecordingEvent
    {
        /// <summary>
        /// Gives each new event a fresh random Id.
        /// </summary>
        public RecordingEvent(Guid? deviceGuid, Guid deviceId, string serialNumber)
            : this(Guid.NewGuid(), deviceGuid, deviceId, serialNumber)
        {
        }

        public RecordingEvent(Guid id, Guid? deviceGuid, Guid deviceId, string serialNumber)
        {
            Id = id;
            DeviceGuid = deviceGuid;
            DeviceId = deviceId;
            SerialNumber = serialNumber;
        }

        public Guid Id { get; }
        public Guid? DeviceGuid { get; }
        public Guid DeviceId { get; }
        public string SerialNumber { get; }
        public Guid OfficerId { get; set; }
        public long PostEvent { get; set; }
        public long PreEvent { get; set; }
        public string? Reid { get; set; }
        public DateTime StartDatetime { get; set; }
        public DateTime StopDatetime { get; set; }

        public string? SubstationId { get; set; }
        public string? TimeZone { get; set; }
        public long TotalEventSize { get; set; }
        public int TotalFiles { get; set; }

        /// <summary>
        /// Neither constructor assigns Assets or Streams, so callers must set both before reading
        /// them.
        /// </summary>
        public IList<RecordingEventAsset> Assets { get; set; }

        public IList<RecordingEventStream> Streams { get; set; }
        /// <summary>
        /// Tags, bookmarks and snapshots are optional and may stay null.
        /// </summary>
        public IList<RecordingEventTag>? Tags { get; set; }
        public IList<RecordingEventBookmark>? Bookmarks { get; set; }
        public IList<RecordingEventSnapshot>? Snapshots { get; set; }
    }
}
