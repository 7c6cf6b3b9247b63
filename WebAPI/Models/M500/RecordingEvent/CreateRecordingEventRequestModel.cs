
/*
 * Body a device sends to create a recording event. It holds identifiers for the device, officer,
 * substation and serial number, the start and stop times as strings with a time zone, the
 * pre-event and post-event lengths, tags, and the event's totals. Files can appear both at the top
 * level in Assets and per stream under Streams.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.RecordingEvent
{
    public class CreateRecordingEventRequestModel
    {
        public AssetModel[] Assets { get; set; }

        public string? DeviceGuid { get; set; }

        public string? DeviceId { get; set; }

        public string? OfficerId { get; set; }

        public long PostEvent { get; set; }

        public long PreEvent { get; set; }

        public string? Reid { get; set; }

        public string? SerialNumber { get; set; }

        public string? StartDatetime { get; set; }

        public string? StopDatetime { get; set; }

        public StreamModel[] Streams { get; set; }

        public string? SubstationId { get; set; }

        public RecordingEventTagModel[] Tags { get; set; }

        public string? TimeZone { get; set; }

        public long TotalEventSize { get; set; }

        public int TotalFiles { get; set; }

        /// <summary>
        /// Each stream carries its number, name, byte size and assets. This is a separate type from
        /// CreateRecordingEventResponseModel.StreamModel, even though the two share a name.
        /// </summary>
        public class StreamModel
        {
            public AssetModel[] Assets { get; set; }

            public string? Name { get; set; }

            public long SizeInBytes { get; set; }

            public int StreamNumber { get; set; }
        }
    }
}
