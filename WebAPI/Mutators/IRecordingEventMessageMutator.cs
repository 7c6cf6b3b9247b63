/*
 * Maps recording event requests, with their tags, bookmarks and assets, into domain objects, and
 * domain events and assets back into responses; the asset response takes the event id separately.
 */
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

namespace Minotor.Boundary.WebAPI.Mutators;

public interface IRecordingEventMessageMutator
{
    RecordingEvent Convert(CreateRecordingEventRequestModel source);

    RecordingEventTag Convert(RecordingEventTagModel source);

    RecordingEventBookmark Convert(RecordingEventBookmarkModel source);

    RecordingEventAsset Convert(CreateAssetRequestModel source);

    CreateRecordingEventResponseModel Convert(RecordingEvent source);

    CreateAssetResponseModel Convert(RecordingEventAsset source, Guid recordingEventId);
}
