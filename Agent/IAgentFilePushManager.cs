/*
 * Contract for pushing a recording event and its assets to the server. Calls are keyed by
 * recording event id and, for uploads and status, also by asset id.
 */
namespace Minotor.Boundary.Agent;

using Minotor.Boundary.Domain.WG;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

public interface IAgentFilePushManager
{
    /// <summary>
    /// Reports through CreatePushResult whether the push was New, Existing or Done.
    /// </summary>
    Task<CreatePushResult> CreateMultifilePushAsync(RecordingEvent recordingEvent);

    /// <summary>
    /// streamNumber is optional and null by default.
    /// </summary>
    Task CreateAssetAsync(Guid recordingEventId, RecordingEventAsset asset, int? streamNumber = null);

    Task AddTagsAsync(Guid recordingEventId, IList<RecordingEventTag> tags);

    Task AddBookmarksAsync(Guid recordingEventId, IList<RecordingEventBookmark> bookmarks);

    Task UploadFileAsync(Guid recordingEventId, Guid assetId, Stream stream);

    Task CancelPushesForDevice(string did);

    Task<bool> CompletePushAsync(Guid recordingEventId);

    /// <summary>
    /// Returns a plain bool rather than a task, so callers get the answer synchronously.
    /// </summary>
    bool GetAssetStatusAsync(Guid recordingEventId, Guid assetId);
}
