/*
 * Turns recording-event requests into calls on an agent file-push manager. Creating an event
 * starts a multi-file push, and tags, bookmarks, assets and uploads are then passed on under the
 * recording event id. Completing the event completes the push. The manager's boolean answers
 * become status values here: a push completion becomes Ok or Failed, and an asset check becomes
 * Completed or Started. Later calls identify the push only by the recording event id passed to
 * them.
 */
using Minotor.Boundary.Agent;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services.Logging;

namespace Minotor.Boundary.Services.WG;

public class RecordingEventService : IRecordingEventService
{
    private readonly IDeviceLogger<RecordingEventService> _logger;
    private readonly IAgentFilePushManager _agentFilePushManager;

    public RecordingEventService(IAgentFilePushManager agentFilePushManager, IDeviceLogger<RecordingEventService> logger)
    {
        _agentFilePushManager = agentFilePushManager;
        _logger = logger;
    }

    public async Task<CreateRecordingEventResult> CreateRecordingEventAsync(Guid agencyId,
        RecordingEvent recordingEvent)
    {
        // The manager's reply is returned together with the same event object the caller passed
        // in, so the caller gets back both what it sent and the push outcome.
        var result = await _agentFilePushManager.CreateMultifilePushAsync(recordingEvent);
        return new CreateRecordingEventResult(recordingEvent, result);
    }

    public async Task<RecordingEventStatus> CompleteRecordingEventAsync(Guid agencyId,
        Guid recordingEventId)
    {
        var result = await _agentFilePushManager.CompletePushAsync(recordingEventId);
        // A true reply from the manager becomes Ok, and a false reply becomes Failed; no other
        // status comes from this method.
        return result ? RecordingEventStatus.Ok : RecordingEventStatus.Failed;
    }

    public async Task CreateRecordingEventTagsAsync(Guid agencyId, Guid recordingEventId, IList<RecordingEventTag> tags)
    {
        await _agentFilePushManager.AddTagsAsync(recordingEventId, tags);
    }

    public async Task CreateRecordingEventBookmarksAsync(Guid agencyId, Guid recordingEventId,
        IList<RecordingEventBookmark> bookmarks)
    {
        await _agentFilePushManager.AddBookmarksAsync(recordingEventId, bookmarks);
    }   

    public async Task<RecordingEventAsset> CreateAssetAsync(Guid agencyId, Guid recordingEventId, string resourceUri,
        RecordingEventAsset asset)
    {
        // The asset is handed to the manager and then returned as the same reference, so any
        // change the manager makes to it is visible to the caller.
        await _agentFilePushManager.CreateAssetAsync(recordingEventId, asset);
        return asset;
    }

    public async Task<RecordingEventAsset> CreateAssetAsync(Guid agencyId, Guid recordingEventId, string resourceUri,
        int streamNumber, RecordingEventAsset asset)
    {
        // Unlike the overload above, this one also passes the stream number to the manager along
        // with the asset.
        await _agentFilePushManager.CreateAssetAsync(recordingEventId, asset, streamNumber);
        return asset;
    }

    public async Task<RecordingEventAssetStatus> UploadAssetAsync(Guid agencyId, Guid recordingEventId, Guid assetId,
        string filename, Stream stream)
    {
        // Pending is reported as soon as the upload call returns. The final state has to be read
        // later through GetAssetStatusAsync or CompleteCreateAssetAsync.
        await _agentFilePushManager.UploadFileAsync(recordingEventId, assetId, stream);

        return RecordingEventAssetStatus.Pending;
    }

    public async Task<RecordingEventAssetStatus> UploadAssetAsync(Guid agencyId, Guid recordingEventId,
        int streamNumber, Guid assetId, string filename, Stream stream)
    {
        await _agentFilePushManager.UploadFileAsync(recordingEventId, assetId, stream);

        return RecordingEventAssetStatus.Pending;
    }

    public Task<RecordingEventAssetStatus> GetAssetStatusAsync(Guid agencyId, Guid recordingEventId, Guid assetId)
    {
        // The manager's status check returns a plain bool rather than a task, so the result is
        // wrapped with Task.FromResult: true maps to Completed, false to Started.
        var isComplete = _agentFilePushManager.GetAssetStatusAsync(recordingEventId, assetId);
        return  Task.FromResult(isComplete ? RecordingEventAssetStatus.Completed : RecordingEventAssetStatus.Started);
    }

    public Task<RecordingEventAssetStatus> GetAssetStatusAsync(Guid agencyId, Guid recordingEventId, int streamNumber, Guid assetId)
    {
        var isComplete = _agentFilePushManager.GetAssetStatusAsync(recordingEventId, assetId);
        return Task.FromResult(isComplete ? RecordingEventAssetStatus.Completed : RecordingEventAssetStatus.Started);
    }

    public Task<RecordingEventAssetStatus> CompleteCreateAssetAsync(Guid agencyId, Guid recordingEventId, 
        Guid assetId)
    {
        // Reports completion by running the same status query as GetAssetStatusAsync. It makes no
        // separate completion call to the manager.
        var isComplete = _agentFilePushManager.GetAssetStatusAsync(recordingEventId, assetId);
        return Task.FromResult(isComplete ? RecordingEventAssetStatus.Completed : RecordingEventAssetStatus.Started);
    }

    public Task<RecordingEventAssetStatus> CompleteCreateAssetAsync(Guid agencyId, Guid recordingEventId, 
        int streamNumber, Guid assetId)
    {
        var isComplete = _agentFilePushManager.GetAssetStatusAsync(recordingEventId, assetId);
        return Task.FromResult(isComplete ? RecordingEventAssetStatus.Completed : RecordingEventAssetStatus.Started);
    }
}
