/*
 * Converts recording event transport models to domain objects and back through the injected
 * AutoMapper instance; each Convert overload is a single Map call, except the asset reply, which
 * also fills in the event id after mapping.
 */
using AutoMapper;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

namespace Minotor.Boundary.WebAPI.Mutators;

public class RecordingEventMessageMutator : BaseMessageMutator, IRecordingEventMessageMutator
{
    public RecordingEventMessageMutator(IMapper mapper) : base(mapper)
    {
    }

    public RecordingEvent Convert(CreateRecordingEventRequestModel source)
    {
        return Mapper.Map<RecordingEvent>(source);
    }

    public RecordingEventTag Convert(RecordingEventTagModel source)
    {
        return Mapper.Map<RecordingEventTag>(source);
    }

    public RecordingEventBookmark Convert(RecordingEventBookmarkModel source)
    {
        return Mapper.Map<RecordingEventBookmark>(source);
    }

    public RecordingEventAsset Convert(CreateAssetRequestModel source)
    {
        return Mapper.Map<RecordingEventAsset>(source);
    }

    public CreateRecordingEventResponseModel Convert(RecordingEvent source)
    {
        return Mapper.Map<CreateRecordingEventResponseModel>(source);
    }

    /// <summary>
    /// The event id comes from the caller and is written after mapping, so it overrides whatever
    /// the map set there; Guid.ToString gives the 36-character lowercase hyphenated form, such as
    /// 3f2504e0-4f89-11d3-9a0c-0305e82c3301.
    /// </summary>
    public CreateAssetResponseModel Convert(RecordingEventAsset source, Guid recordingEventId)
    {
        var responseModel = Mapper.Map<CreateAssetResponseModel>(source);
        responseModel.RecordingEventId = recordingEventId.ToString();
        return responseModel;
    }
}
