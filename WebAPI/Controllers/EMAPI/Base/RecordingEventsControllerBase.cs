/*
 * Provides the HTTP endpoints a registered device uses for recording events: creating an event,
 * attaching tags, bookmarks and assets, streaming asset content, polling asset status and
 * completing assets and events. Every action reads the agency id from the request header through
 * the base class and parses route ids into GUIDs. Each then delegates to the recording-event
 * service, with the message mutator translating between wire models and domain types. Each asset
 * action has a twin that adds a stream number, and both upload routes funnel into one private
 * method that streams the multipart body.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Minotor.Boundary.Agent;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.Serialization;
using Microsoft.AspNetCore.Mvc;
using Minotor.Boundary.WebAPI.Attributes;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Minotor.Boundary.WebAPI.Models.EMAPI.RecordingEvent;
using Minotor.Boundary.WebAPI.Mutators;
using Minotor.Boundary.WebAPI.Services;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.Base;

/// <summary>
/// The [controller] token resolves from each derived class's name, so every subclass gets its own
/// route prefix.
/// </summary>
[Route("api/[controller]")]
[ApiController]
[WGRegisteredDevice]
public abstract class RecordingEventsControllerBase : ControllerBase
{
    /// <summary>
    /// Collaborators are supplied by the subclass constructor; the mutator maps models in both
    /// directions, and the parser reads multipart files from the raw request.
    /// </summary>
    private readonly IRecordingEventService _recordingEventService;
    private readonly IRecordingEventMessageMutator _messageMutator;
    private readonly IHttpRequestParser _httpRequestParser;
    private readonly IDeviceLogger _logger;

    protected RecordingEventsControllerBase(
        IRecordingEventService recordingEventService, 
        IRecordingEventMessageMutator messageMutator, 
        IHttpRequestParser httpRequestParser, 
        IJsonSerializer jsonSerializer,
        IDeviceLogger logger)
        : base(jsonSerializer)
    {
        _recordingEventService = recordingEventService;
        _messageMutator = messageMutator;
        _httpRequestParser = httpRequestParser;
        _logger = logger;
    }

    [HttpPost]
    public async Task<ObjectResult> CreateRecordingEventAsync(CreateRecordingEventRequestModel model)
    {
        _logger.LogInformation("Received Create Recording Event request: REID = {Reid}, device ID = {DeviceId}, files = {TotalFiles}, start time = {StartDatetime}",
            model.Reid, model.DeviceId, model.TotalFiles, model.StartDatetime);

        // The request model is converted to a domain message, and the service answers with both
        // the stored event and a result telling whether it was new, already existing or done.
        var createRecordingEvent = await _recordingEventService.CreateRecordingEventAsync(AgencyId, _messageMutator.Convert(model));

        var responseModel = _messageMutator.Convert(createRecordingEvent.RecordingEvent);

        // Maps that result to the HTTP status: New gives 201, Existing 200 and Done 204; any other
        // enum value throws, which fails the request rather than picking a status.
        var statusCode = createRecordingEvent.Result switch
        {
            CreatePushResult.New => System.Net.HttpStatusCode.Created,
            CreatePushResult.Existing => System.Net.HttpStatusCode.OK,
            CreatePushResult.Done => System.Net.HttpStatusCode.NoContent,
            _ => throw new ArgumentOutOfRangeException($"Unknown create event result {createRecordingEvent.Result}")
        };

        // A 204 response cannot carry a body, so it is sent without the envelope.
        if (statusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new ObjectResult(null) { StatusCode = (int)statusCode };
        }

        // Results other than 204 are wrapped in the success envelope carrying the converted event.
        return BuildObjectResult(responseModel, statusCode);
    }

    [HttpPost("{recordingEventId}/complete")]
    public async Task<ResponseWithData<CompleteRecordingEventModel>> CompleteRecordingEventAsync([FromRoute] string recordingEventId)
    {
        _logger.LogInformation("Received Complete Recording Event request: recordingEventId = {RecordingEventId}", recordingEventId);

        // Guid.Parse throws FormatException when the route value is not a GUID, since the route
        // template puts no constraint on it; the same holds for every other action here.
        var status = await _recordingEventService.CompleteRecordingEventAsync(AgencyId, Guid.Parse(recordingEventId));

        // Returning the envelope itself rather than an ObjectResult leaves the status at the
        // default 200, and RecordingEventId echoes the route text exactly as sent.
        return ResponseWithData<CompleteRecordingEventModel>.Success(new CompleteRecordingEventModel
        {
            RecordingEventId = recordingEventId,
            Status = status
        });
    }

    [HttpPost("{recordingEventId}/tags")]
    public async Task<ObjectResult> CreateTagsAsync([FromRoute] string recordingEventId, CreateTagsRequestModel model)
    {
        _logger.LogDebug("Received Create Recording Event Tag request: recordingEventId = {RecordingEventId}", recordingEventId);

        // A request without a tag list sends an empty array, so the service never receives null.
        var tags = model.Tags?.Select(x => _messageMutator.Convert(x)).ToArray() ?? Array.Empty<Domain.WG.RecordingEventTag>();

        await _recordingEventService.CreateRecordingEventTagsAsync(AgencyId, Guid.Parse(recordingEventId), tags);

        // Success envelope with no data and status 201.
        return BuildObjectResult(System.Net.HttpStatusCode.Created);
    }

    [HttpPost("{recordingEventId}/bookmarks")]
    public async Task<ObjectResult> CreateBookmarksAsync([FromRoute] string recordingEventId, CreateBookmarksRequestModel model)
    {
        _logger.LogDebug("Received Create Recording Bookmarks request: recordingEventId = {RecordingEventId}", recordingEventId);

        // Same null-to-empty rule as for tags: a missing bookmark list becomes an empty array.
        var bookmarks = model.Bookmarks?.Select(x => _messageMutator.Convert(x)).ToArray() ?? Array.Empty<Domain.WG.RecordingEventBookmark>();

        await _recordingEventService.CreateRecordingEventBookmarksAsync(AgencyId, Guid.Parse(recordingEventId), bookmarks);

        return BuildObjectResult(System.Net.HttpStatusCode.Created);
    }

    [HttpPost("{recordingEventId}/assets")]
    public async Task<ObjectResult> CreateAssetAsync([FromRoute] string recordingEventId, CreateAssetRequestModel model)
    {
        _logger.LogDebug("Received Create Recording Event Asset request: recordingEventId = {RecordingEventId}, fileName = {FileName}, length = {FileSize}",
            recordingEventId, model.FileName, model.FileSize);

        // Parsed once so that the same GUID feeds both the service call and the response
        // conversion, which needs the event id alongside the asset.
        var recordingEventGuid = Guid.Parse(recordingEventId);

        // The resource URI is passed separately from the converted model, and the created asset
        // the service returns is mapped back into the response.
        var asset = await _recordingEventService.CreateAssetAsync(AgencyId, recordingEventGuid, model.ResourceUri, _messageMutator.Convert(model));

        var responseModel = _messageMutator.Convert(asset, recordingEventGuid);

        return BuildObjectResult(responseModel, System.Net.HttpStatusCode.Created);
    }

    [HttpPost("{recordingEventId}/streams/{streamNumber}/assets")]
    public async Task<ObjectResult> CreateStreamAssetAsync([FromRoute] string recordingEventId, [FromRoute] int streamNumber, CreateAssetRequestModel model)
    {
        _logger.LogDebug("Received Create Recording Event Stream Asset request: recordingEventId = {RecordingEventId}, fileName = {FileName}, length = {FileSize}",
            recordingEventId, model.FileName, model.FileSize);

        var recordingEventGuid = Guid.Parse(recordingEventId);

        // In this stream variant, streamNumber is bound as an int, so a non-numeric segment
        // becomes a model-state error that [ApiController] answers with 400 before this code runs.
        var asset = await _recordingEventService.CreateAssetAsync(AgencyId, recordingEventGuid, model.ResourceUri, streamNumber, _messageMutator.Convert(model));

        var responseModel = _messageMutator.Convert(asset, recordingEventGuid);

        return BuildObjectResult(responseModel, System.Net.HttpStatusCode.Created);
    }

    /// <summary>
    /// Form value binding is disabled so the multipart body stays unread and can be streamed by the
    /// request parser instead of being buffered. Recordings may exceed the server's default body
    /// size limit, so none applies here.
    /// </summary>
    [HttpPost("{recordingEventId}/assets/{assetId}")]
    [DisableFormValueModelBinding]
    [DisableRequestSizeLimit]
    public async Task<ObjectResult> UploadAssetAsync([FromRoute] string recordingEventId, [FromRoute] string assetId)
    {
        _logger.LogDebug("Received Upload Recording Event Asset request: recordingEventId = {RecordingEventId}, assetId = {AssetId}",
            recordingEventId, assetId);

        // The callback only captures the route strings, so their GUID parsing waits until a file
        // has been found; a request without a file therefore gets 400 even when the ids are
        // malformed.
        return await UploadAssetAsync(assetId, CreateMultipartFormFunc(recordingEventId, assetId));

        Func<(string FileName, Stream FileStream), Task<Domain.WG.RecordingEventAssetStatus>> CreateMultipartFormFunc(string recordingEventId, string assetId)
        {
            return file => _recordingEventService.UploadAssetAsync(
                AgencyId,
                Guid.Parse(recordingEventId),
                Guid.Parse(assetId),
                file.FileName,
                file.FileStream);
        }
    }
    
    [HttpPost("{recordingEventId}/streams/{streamNumber}/assets/{assetId}")]
    [DisableFormValueModelBinding]
    [DisableRequestSizeLimit]
    public async Task<ObjectResult> UploadAssetAsync([FromRoute] string recordingEventId, [FromRoute] int streamNumber, [FromRoute] string assetId)
    {
        _logger.LogDebug("Received Upload Recording Event Asset request: recordingEventId = {RecordingEventId}, streamNumber = {StreamNumber}, assetId = {AssetId}",
            recordingEventId, streamNumber, assetId);

        // Uses the same deferral as the plain upload, with the stream number passed through to the
        // service overload that takes it.
        return await UploadAssetAsync(assetId, CreateMultipartFormFunc(recordingEventId, streamNumber, assetId));

        Func<(string FileName, Stream FileStream), Task<Domain.WG.RecordingEventAssetStatus>> CreateMultipartFormFunc(string recordingEventId, int streamNumber, string assetId)
        {
            return file => _recordingEventService.UploadAssetAsync(
                AgencyId,
                Guid.Parse(recordingEventId),
                streamNumber,
                Guid.Parse(assetId),
                file.FileName,
                file.FileStream);
        }
    }

    /// <summary>
    /// Shared upload path: only the first multipart file is handed to the service, and the response
    /// reports the route asset id with the status the service returned.
    /// </summary>
    private async Task<ObjectResult> UploadAssetAsync(string assetId, Func<(string FileName, Stream FileStream), Task<Domain.WG.RecordingEventAssetStatus>> uploadFunc)
    {
        // await using disposes the enumerator on every exit, including the early 400 return and
        // exceptions thrown by the upload callback.
        await using var fileStreamsEnumerator = _httpRequestParser.GetMultipartFileStreams(Request).GetAsyncEnumerator();
        var fileExists = await fileStreamsEnumerator.MoveNextAsync();
        // An empty multipart body yields a 400 with the parameterless error envelope.
        if (!fileExists)
        {
            _logger.LogError("No file in multipart upload");
            return BuildErrorObjectResult(System.Net.HttpStatusCode.BadRequest);
        }

        var file = fileStreamsEnumerator.Current;

        // The upload is awaited before the enumerator advances, so the service finishes with this
        // file's stream before any later section is requested.
        var status = await uploadFunc(file);

        var response = new UploadAssetResponseModel
        {
            AssetId = assetId,
            Status = status
        };

        // Extra files are enumerated only so they can be logged; they are not uploaded and do not
        // change the 201 response.
        while (await fileStreamsEnumerator.MoveNextAsync())
        {
            _logger.LogWarning("Unexpected file in multipart form data: {FileName}", fileStreamsEnumerator.Current.FileName);
        }

        return BuildObjectResult(response, System.Net.HttpStatusCode.Created);
    }

    [HttpGet("{recordingEventId}/assets/{assetId}/status")]
    public async Task<ResponseWithData<AssetStatusModel>> GetAssetStatusAsync([FromRoute] string recordingEventId, [FromRoute] string assetId)
    {
        _logger.LogDebug("Received Get Asset Status request: recordingEventId = {RecordingEventId}, assetId = {AssetId}",
            recordingEventId, assetId);

        var status = await _recordingEventService.GetAssetStatusAsync(AgencyId, Guid.Parse(recordingEventId), Guid.Parse(assetId));

        // Status lookups change nothing; the returned AssetId is the route string as sent, not the
        // parsed GUID, so a value given in braces is echoed with its braces.
        return ResponseWithData<AssetStatusModel>.Success(new AssetStatusModel { AssetId = assetId, Status = status });
    }

    [HttpGet("{recordingEventId}/streams/{streamNumber}/assets/{assetId}/status")]
    public async Task<ResponseWithData<AssetStatusModel>> GetAssetStatusAsync([FromRoute] string recordingEventId, [FromRoute] int streamNumber, [FromRoute] string assetId)
    {
        _logger.LogDebug("Received Get Stream Asset Status request: recordingEventId = {RecordingEventId}, streamNumber = {StreamNumber}, assetId = {AssetId}",
            recordingEventId, streamNumber, assetId);

        // Stream twin of the lookup above, passing streamNumber to the service overload that takes
        // it.
        var status = await _recordingEventService.GetAssetStatusAsync(AgencyId, Guid.Parse(recordingEventId), streamNumber, Guid.Parse(assetId));

        return ResponseWithData<AssetStatusModel>.Success(new AssetStatusModel { AssetId = assetId, Status = status });
    }

    [HttpPost("{recordingEventId}/assets/{assetId}/complete")]
    public async Task<ResponseWithData<Domain.WG.RecordingEventAssetStatus>> CompleteCreateAssetAsync([FromRoute] string recordingEventId, [FromRoute] string assetId)
    {
        _logger.LogDebug("Received Complete Create Asset request: recordingEventId = {RecordingEventId}, assetId = {AssetId}",
            recordingEventId, assetId);

        // The service's asset status is returned directly as the envelope's data, with the default
        // 200 status.
        var status = await _recordingEventService.CompleteCreateAssetAsync(AgencyId, Guid.Parse(recordingEventId), Guid.Parse(assetId));

        return ResponseWithData<Domain.WG.RecordingEventAssetStatus>.Success(status);
    }

    [HttpPost("{recordingEventId}/streams/{streamNumber}/assets/{assetId}/complete")]
    public async Task<ResponseWithData<Domain.WG.RecordingEventAssetStatus>> CompleteCreateAssetAsync([FromRoute] string recordingEventId, [FromRoute] int streamNumber, [FromRoute] string assetId)
    {
        _logger.LogDebug("Received Complete Create Stream Asset request: recordingEventId = {RecordingEventId}, streamNumber = {StreamNumber}, assetId = {AssetId}",
            recordingEventId, streamNumber, assetId);

        // Stream variant of the completion above; the same GUID parsing and 200 envelope apply.
        var status = await _recordingEventService.CompleteCreateAssetAsync(AgencyId, Guid.Parse(recordingEventId), streamNumber, Guid.Parse(assetId));

        return ResponseWithData<Domain.WG.RecordingEventAssetStatus>.Success(status);
    }
}
