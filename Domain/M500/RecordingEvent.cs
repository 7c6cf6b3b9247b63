/*
 * A recording event: the ids and serial number are fixed at construction. Timing, size, officer
 * and time zone data are set afterward. Assets, streams and tags hang off the event as arrays.
 */
namespace Minotor.Boundary.Domain.M500;

public class RecordingEvent
{
    public RecordingEvent(Guid id, Guid deviceGuid, Guid deviceId, string serialNumber)
    {
        Id = id;
        DeviceGuid = deviceGuid;
        DeviceId = deviceId;
        SerialNumber = serialNumber;
    }

    /// <summary>
    /// Generates a new random Id; DeviceGuid and DeviceId stay as passed.
    /// </summary>
    public RecordingEvent(Guid deviceGuid, Guid deviceId, string serialNumber)
        : this(Guid.NewGuid(), deviceGuid, deviceId, serialNumber)
    {
    }

    public Guid Id { get; }
    public Guid DeviceGuid { get; }
    public Guid DeviceId { get; }
    public string SerialNumber { get; }

    public Guid OfficerId { get; set; }
    public long PostEvent { get; set; }
    public long PreEvent { get; set; }
    public string Reid { get; set; }
    /// <summary>
    /// The start and stop times are stored as given; TimeZone is a separate string that this type
    /// does not apply.
    /// </summary>
    public DateTime StartDatetime { get; set; }
    public DateTime StopDatetime { get; set; }
    public string SubstationId { get; set; }
    public string TimeZone { get; set; }
    public long TotalEventSize { get; set; }
    public int TotalFiles { get; set; }

    /// <summary>
    /// The arrays stay null until assigned, so callers must check for null before iterating.
    /// </summary>
    public RecordingEventAsset[] Assets { get; set; }
    public RecordingEventStream[] Streams { get; set; }
    public RecordingEventTag[] Tags { get; set; }
}
