/*
 * Turns recording-event request models into domain objects, and domain objects back into reply
 * models, by registering AutoMapper maps in one profile. The top-level maps build their nested
 * parts by calling back into the mapper through the resolution context, so assets, streams, tags,
 * bookmarks and snapshots each go through their own registered map. Times are converted by asking
 * the mapper for a DateTime rather than inline. Every map here is built through ConstructUsing, so
 * the domain constructors receive their required values.
 */
using AutoMapper;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;

namespace Minotor.Boundary.WebAPI.Mutators
{
    public class RecordingEventMessageMappingProfile : MessageMappingProfile
    {
        protected override void Init()
        {
            // Runs the base profile's setup before these maps are added.
            base.Init();

            CreateMap<AssetModel, RecordingEventAsset>()
                .ConstructUsing(src => new RecordingEventAsset(
                    src.FileName,
                    src.FileExtension,
                    src.MediaType,
                    src.FileSize,
                    src.DigitalHash,
                    src.DigitalHashType));

            // The context is needed because the stream's assets go through the AssetModel map
            // above; a null asset list stays null and an empty one becomes an empty array.
            CreateMap<CreateRecordingEventRequestModel.StreamModel, RecordingEventStream>()
                .ConstructUsing((src, ctx) =>
                {
                    return new RecordingEventStream(
                            src.Name,
                            src.StreamNumber,
                            src.SizeInBytes)
                    {
                        Assets = src.Assets?.Select(x => ctx.Mapper.Map<RecordingEventAsset>(x)).ToArray()
                    };
                });

            CreateMap<RecordingEventTagModel, RecordingEventTag>()
                .ConstructUsing(src =>
                    new RecordingEventTag(
                        src.Field, 
                        src.Value));

            // The time is converted by asking the mapper for a DateTime, so the result depends on
            // the DateTime mapping that mapper has.
            CreateMap<RecordingEventBookmarkModel, RecordingEventBookmark>()
                .ConstructUsing((src, ctx) =>
                    new RecordingEventBookmark(
                        ctx.Mapper.Map<DateTime>(src.Time), 
                        src.Label));

            CreateMap<RecordingEventSnapshotModel, RecordingEventSnapshot>()
                .ConstructUsing((src, ctx) =>
                    new RecordingEventSnapshot(
                        ctx.Mapper.Map<DateTime>(src.Time),
                        src.Name));

            // Bookmarks and Snapshots are ignored for member mapping, so that after construction
            // AutoMapper does not overwrite the values set inside the constructor lambda.
            CreateMap<CreateRecordingEventRequestModel, RecordingEvent>()
                .ForMember(dest => dest.Bookmarks, opt => opt.Ignore())
                .ForMember(dest => dest.Snapshots, opt => opt.Ignore())
                .ConstructUsing((src, ctx) =>
                {
                    // DeviceGuid is optional and becomes a null id when absent. DeviceId and
                    // OfficerId are parsed directly, so a null or malformed string there makes
                    // Guid.Parse throw and the whole map fails.
                    var model = new RecordingEvent(
                            src.DeviceGuid == null ? null : Guid.Parse(src.DeviceGuid),
                            Guid.Parse(src.DeviceId),
                            src.SerialNumber)
                    {
                        OfficerId = Guid.Parse(src.OfficerId),
                        Reid = src.Reid,
                        SubstationId = src.SubstationId,
                        StartDatetime = ctx.Mapper.Map<DateTime>(src.StartDatetime),
                        StopDatetime = ctx.Mapper.Map<DateTime>(src.StopDatetime),
                        PreEvent = src.PreEvent,
                        PostEvent = src.PostEvent,
                        TimeZone = src.TimeZone,
                        TotalEventSize = src.TotalEventSize,
                        TotalFiles = src.TotalFiles,
                        Assets = src.Assets?.Select(x => ctx.Mapper.Map<RecordingEventAsset>(x)).ToArray(),
                        Streams = src.Streams?.Select(x => ctx.Mapper.Map<RecordingEventStream>(x)).ToArray(),
                        Tags = src.Tags?.Select(x => ctx.Mapper.Map<RecordingEventTag>(x)).ToArray()
                    };

                    // Unlike assets, streams and tags, bookmarks and snapshots turn an empty array
                    // into null: a request with zero bookmarks yields null, and one with two
                    // yields two mapped bookmarks.
                    model.Bookmarks = src.Bookmarks is { Length: > 0 } ? 
                        src.Bookmarks.Select(x => ctx.Mapper.Map<RecordingEventBookmark>(x)).ToArray() :
                        null;
                    model.Snapshots = src.Snapshots is { Length: > 0 } ?
                        src.Snapshots.Select(x => ctx.Mapper.Map<RecordingEventSnapshot>(x)).ToArray() : 
                        null;
                    return model;
                });

            // Builds the same asset as the AssetModel map, but from the asset-creation request.
            CreateMap<CreateAssetRequestModel, RecordingEventAsset>()
                .ConstructUsing(src => new RecordingEventAsset(
                    src.FileName, 
                    src.FileExtension, 
                    src.MediaType, 
                    src.FileSize, 
                    src.DigitalHash, 
                    src.DigitalHashType));
            
            // The asset id is returned in its string form, and the stored hash fields are reported
            // under provider names.
            CreateMap<RecordingEventAsset, CreateAssetResponseModel>()
                .ConstructUsing(src => new CreateAssetResponseModel()
                {
                    AssetId = src.Id.ToString(),
                    Filename = src.FileName, 
                    FileExtension = src.FileExtension,
                    FileSize = src.FileSize,
                    MediaType = src.MediaType,
                    ProviderDigitalHash = src.DigitalHash,
                    ProviderDigitalHashType = src.DigitalHashType,
                });
            
            // Streams are ignored for member mapping, so the list built in the lambda, with its
            // event ids filled in, is the one returned.
            CreateMap<RecordingEvent, CreateRecordingEventResponseModel>()
                .ForMember(dest => dest.Streams, opt => opt.Ignore())
                .ConstructUsing((src, ctx) =>
                {
                    // A null domain stream list gives a null reply list, and the loop below then
                    // iterates over an empty array instead.
                    var model = new CreateRecordingEventResponseModel()
                    {
                        RecordingEventId = src.Id.ToString(),
                        Streams = src.Streams?.Select(x => ctx.Mapper.Map<CreateRecordingEventResponseModel.StreamModel>(x)).ToArray(),
                        Reid = src.Reid,
                    };

                    // The domain streams do not carry their event's id, so each reply stream gets
                    // it from the event.
                    foreach (var stream in model.Streams ?? Array.Empty<CreateRecordingEventResponseModel.StreamModel>())
                    {
                        stream.RecordingEventId = model.RecordingEventId;
                    }

                    return model;
                });

            // Each reply stream carries the string form of the domain stream's id, and its event
            // id may later be replaced by the parent event map.
            CreateMap<RecordingEventStream, CreateRecordingEventResponseModel.StreamModel>()
                .ConstructUsing(src => new CreateRecordingEventResponseModel.StreamModel()
                {
                    Id = src.Id.ToString(),
                    Name = src.Name,
                    StreamNumber = src.StreamNumber,
                    SizeInBytes = src.SizeInBytes,
                    RecordingEventId = src.RecordingEventId
                });
        }
    }
}
