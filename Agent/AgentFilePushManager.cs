/*
 * Tracks multi-file push uploads of device recording events through an agent client, keeping all
 * upload state in one shared memory cache. The cache holds three kinds of entries: a
 * PushUploadFile per recording event id, a list of event ids per device under a "did:" key, and an
 * int counter per REID under a "failed-upload-" key. A push runs in order:
 * CreateMultifilePushAsync registers the event and asks the server what it already holds,
 * CreateAssetAsync declares each asset and gets its upload URL, UploadFileAsync sends the bytes,
 * and CompletePushAsync checks that every asset arrived, polls the server for completion and drops
 * the event. Tags and bookmarks can be added while the event is uploading, and
 * CancelPushesForDevice drops a device's events. Each state change happens under a lock on the
 * cache object, while remote calls run outside it.
 */
namespace Minotor.Boundary.Agent
{
    using Minotor.Boundary.Agent.Models;
    using Minotor.Boundary.Domain.WG;
    using Minotor.Boundary.Services.Logging;
    using Minotor.Boundary.WG;
    using Microsoft.Extensions.Caching.Memory;
    using Microsoft.Extensions.DependencyInjection;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The cache instance doubles as the lock object, so every method that locks it is serialised
    /// against every other, including calls for other devices.
    /// </summary>
    public class AgentFilePushManager : IAgentFilePushManager
    {
        /// <summary>
        /// Remote calls through this client are made outside the cache lock, so local state is set
        /// before a call and checked again after it.
        /// </summary>
        private readonly IAgentClient _agentClient;
        /// <summary>
        /// Entries are stored without expiry options here; whatever the cache does on eviction
        /// makes GetEventUpload throw for that event.
        /// </summary>
        private readonly IMemoryCache _pendingUploadsCache;
        /// <summary>
        /// Each use creates a new scope to resolve scoped services such as the device resolver, the
        /// user id provider and the device logger.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;

        // Number of seconds to wait before giving up waiting for the push to complete
        private const int PushCompleteTimeout = 30;

        /// <summary>
        /// The failed-upload counter must exceed this value, so it reaches 4 after four failed
        /// completions that made no progress, before CreateMultifilePushAsync stops trusting the
        /// server's done flags.
        /// </summary>
        private const int EmptyUploadSessionLimit = 3;

        public AgentFilePushManager(
            IAgentClient agentClient,
            IMemoryCache pendingUploadsCache,
            IServiceScopeFactory serviceScopeFactory)
        {
            this._agentClient = agentClient;
            this._pendingUploadsCache = pendingUploadsCache;
            this._serviceScopeFactory = serviceScopeFactory;
        }

        /// <summary>
        /// The counter key uses the raw REID, not the sanitised file name, so "a:b" gives
        /// "failed-upload-a:b".
        /// </summary>
        private static string MakeFailedUploadCacheKey(string reid) => $"failed-upload-{reid}";

        /// <summary>
        /// Resolves the device id, builds and caches the event upload, sends the create request,
        /// then maps the server's push state and per-asset done flags into a CreatePushResult.
        /// </summary>
        public async Task<CreatePushResult> CreateMultifilePushAsync(RecordingEvent recordingEvent)
        {
            var deviceLogger = this.GetDeviceLogger();
            // Services taken from this scope are used only within this method and are disposed
            // when it returns.
            using var scope = this._serviceScopeFactory.CreateScope();

            // Get DID
            var deviceResolver = scope.ServiceProvider.GetRequiredService<IDeviceResolver>();
            var did = deviceResolver.GetDidBySerialNumber(recordingEvent.SerialNumber);
            // An unknown serial number throws here, before anything is cached.
            if (did == null)
            {
                deviceLogger.LogError("Did not find a device matching serial number");
                throw new AgentException($"Unrecognised device with serial number {recordingEvent.SerialNumber}");
            }

            // Get username for this device with our `IUserIdProvider`
            var usernameFromUuid = recordingEvent.OfficerId == Guid.Empty ? null : await scope.ServiceProvider.GetRequiredService<IUserIdProvider>().GetUsernameFromUuid(recordingEvent.OfficerId);

            ExternalAgentFilePushCreateResponseModel response;
            PushUploadFile eventUpload;

            // 🔴Lock cache to prevent multiple threads interacting with it simultaneously
            lock (this._pendingUploadsCache)
            {
                // The upload is built and cached under the lock before the server call, so asset,
                // tag and upload calls for this event id can find it. An event with Guid.Empty as
                // its officer id gets a null owner.
                eventUpload = new PushUploadFile(did, recordingEvent.Reid, recordingEvent.Id, recordingEvent.StartDatetime, recordingEvent.TotalEventSize)
                {
                    OwnerUsername = usernameFromUuid
                };
                if (recordingEvent.Assets != null)
                {
                    eventUpload.AddAssets(recordingEvent.Assets);
                }

                if (recordingEvent.Streams != null)
                {
                    foreach (var stream in recordingEvent.Streams)
                    {
                        if (stream.Assets != null)
                        {
                            // Stream assets carry their stream number, while top-level assets are
                            // added without one.
                            eventUpload.AddAssets(stream.Assets, stream.StreamNumber);
                        }
                    }
                }

                if (recordingEvent.Tags != null)
                {
                    eventUpload.AddTags(recordingEvent.Tags);
                }
                if (recordingEvent.Bookmarks != null)
                {
                    eventUpload.SetBookmarks(recordingEvent.Bookmarks);
                }
                if (recordingEvent.Snapshots != null)
                {
                    eventUpload.SetSnapshots(recordingEvent.Snapshots);
                }

                // Set replaces any earlier entry for the same event id, and the event id is also
                // appended to the device's list.
                this.AddRecordingEventToCache(did, recordingEvent.Id, eventUpload);
            }

            // The request, digest map, tags, bookmarks and snapshots are all read from the cached
            // upload, outside the lock.
            var requestBody = eventUpload.BuildCreateFileRequest();
            var digestLookup = eventUpload.BuildDigestMap();
            response = await this._agentClient.CreateFilePushAsync(eventUpload.DeviceLongId, requestBody, digestLookup, eventUpload.Tags, eventUpload.Bookmarks, eventUpload.Snapshots);

            // UPLOAD_PENDING keeps New, POST_PROCESSING gives Existing, PROCESSED gives Done, and
            // any other state removes the cached event and throws.
            var result = CreatePushResult.New;
            switch (response.State)
            {
                case PushUploadState.POST_PROCESSING:
                    result = CreatePushResult.Existing;
                    break;

                case PushUploadState.PROCESSED:
                    result = CreatePushResult.Done;
                    deviceLogger.LogInformation("{0}: Event has already been uploaded, only pending complete.",
                        recordingEvent.Id);
                    break;

                case PushUploadState.UPLOAD_PENDING:
                    break;

                default:
                    this.RemoveRecordingEventFromCache(did, recordingEvent.Id);
                    deviceLogger.LogError("{0}: Unknown response state: {1}", recordingEvent.Id, response.State);
                    throw new AgentException("Unknown response to VideoManager create file push request");
            }

            // A returned asset map can still turn New or Done into Existing below, for example
            // when PROCESSED comes back with one asset flagged done.
            if (response.Assets != null)
            {
                // 🔴Lock cache to prevent multiple threads interacting with it simultaneously
                lock (this._pendingUploadsCache)
                {
                    // If we've already encountered the empty response limit previously, remove this so that it
                    // can be exceeded again
                    if (this._pendingUploadsCache.TryGetValue(MakeFailedUploadCacheKey(eventUpload.Reid), out int previousMissingCount) && previousMissingCount > EmptyUploadSessionLimit)
                    {
                        // Once the counter is 4 or more, it is removed and no asset is marked
                        // Uploaded. Every asset then keeps its local state, so the device has to
                        // declare and upload each one again, and the counter starts again from
                        // zero.
                        deviceLogger.LogWarning($"Event upload ID {eventUpload.RecordingEventId} REID {eventUpload.Reid} looks stuck, attempting to reset the upload on device");
                        this._pendingUploadsCache.Remove(MakeFailedUploadCacheKey(eventUpload.Reid));
                    }
                    else
                    {
                        // Normal path: each asset the server reports done sets the result to
                        // Existing and is marked Uploaded locally, so a later UploadFileAsync
                        // returns early for it.
                        foreach (var kvp in response.Assets)
                        {
                            if (kvp.Value.IsDone)
                            {
                                result = CreatePushResult.Existing;
                                // Server asset ids with no matching local asset are skipped; the
                                // result still becomes Existing.
                                if (eventUpload.AssetsByVideomanagerId.TryGetValue(kvp.Key, out var asset))
                                {
                                    asset.UploadState = AssetUploadState.Uploaded;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Declares one asset to the server in three steps: claim it under the lock by moving it to
        /// Creating, call the server without the lock, then store the returned URL under the lock.
        /// </summary>
        public async Task CreateAssetAsync(
            Guid recordingEventId,
            RecordingEventAsset asset,
            int? streamNumber)
        {
            var deviceLogger = this.GetDeviceLogger();

            // 🔴Lock all state changes against cache
            PushUploadFile eventUpload;
            PushUploadAsset assetUpload;
            AssetUploadState previousState;
            lock (this._pendingUploadsCache)
            {
                eventUpload = this.GetEventUpload(recordingEventId);
                // The asset record returned here and its current state decide whether declaring it
                // again is allowed.
                assetUpload = eventUpload.AddAsset(asset, streamNumber);
                // Kept so that a failed server call can put the asset back into the state it had
                // before.
                previousState = assetUpload.UploadState;

                // PendingCreate and the four post-create states all move to Creating. Any other
                // state, including Creating itself, throws, so a second declaration of the same
                // asset fails while the first is still waiting on the server.
                switch (assetUpload.UploadState)
                {
                    case AssetUploadState.PendingCreate:
                        // AssetsById is keyed by the device's asset id, which UploadFileAsync and
                        // GetAssetStatusAsync look up later.
                        eventUpload.AssetsById[asset.Id] = assetUpload;
                        assetUpload.UploadState = AssetUploadState.Creating;
                        break;

                    case AssetUploadState.PendingUpload:
                    case AssetUploadState.Uploading:
                    case AssetUploadState.Uploaded:
                    case AssetUploadState.UploadFailed:
                        deviceLogger.LogInformation($"{recordingEventId}: redeclaring asset {asset.FileName} with ID {asset.Id}, previous state was {assetUpload.UploadState}");
                        eventUpload.AssetsById[asset.Id] = assetUpload;
                        assetUpload.UploadState = AssetUploadState.Creating;
                        break;

                    default:
                        deviceLogger.LogWarning("{0}: cannot declare asset {1} while it is in state: {2}",
                            recordingEventId, asset.Id, assetUpload.UploadState);
                        throw new AgentException("Invalid state for creating asset");
                }
            }

            // Server-side calls name the push by the sanitised REID, for example "x:y" becomes
            // "x-y.wge".
            var sanitisedReid = ConvertReidToVideomanagerFilename(eventUpload.Reid);
            ExternalAgentFilePushAddAssetResponseModel response;
            try
            {
                response = await this._agentClient.AddAssetAsync(
                    eventUpload.DeviceLongId,
                    sanitisedReid,
                    assetUpload.CreateAgentModel(),
                    assetUpload.Digest);
            }
            catch (Exception)
            {
                // A failed server call leaves the asset as it was before, so it can be declared again.
                lock (this._pendingUploadsCache)
                {
                    assetUpload.UploadState = previousState;
                }
                throw;
            }

            // 🔴Lock our cache interaction again
            lock (this._pendingUploadsCache)
            {
                // The asset must still be Creating after the await; otherwise this throws and
                // leaves the state and URI unchanged.
                switch (assetUpload.UploadState)
                {
                    case AssetUploadState.Creating:
                        // Only the first chunk's URL is kept; UploadFileAsync sends the whole
                        // stream to it in one PUT.
                        assetUpload.Uri = response.Chunks[0].Url;
                        assetUpload.UploadState = AssetUploadState.PendingUpload;
                        break;

                    default:
                        deviceLogger.LogError("{0}: invalid state after asset {1} create: {2}",
                            recordingEventId, asset.Id, assetUpload.UploadState);
                        throw new AgentException("Invalid state for handling asset create");
                }
            }
        }

        /// <summary>
        /// Merges the tags into the cached event, then sends the event's full tag collection, not
        /// only the new tags. It returns quietly when the event is already pending complete.
        /// </summary>
        public async Task AddTagsAsync(Guid recordingEventId, IList<RecordingEventTag> tags)
        {
            var eventUpload = this.UpdateEventUploadWithLock(recordingEventId, "adding tags", x => x.AddTags(tags));
            if (eventUpload == null)
            {
                return;
            }

            // Tags are read after the lock is released, so a concurrent update between these steps
            // is included in what is sent.
            await this._agentClient.AddTagsAsync(eventUpload.DeviceLongId, ConvertReidToVideomanagerFilename(eventUpload.Reid), eventUpload.Tags);
        }

        /// <summary>
        /// SetBookmarks replaces the cached bookmarks, and the whole set is then sent to the
        /// server.
        /// </summary>
        public async Task AddBookmarksAsync(Guid recordingEventId, IList<RecordingEventBookmark> bookmarks)
        {
            var eventUpload = this.UpdateEventUploadWithLock(recordingEventId, "adding bookmarks", x => x.SetBookmarks(bookmarks));
            if (eventUpload == null)
            {
                return;
            }

            await this._agentClient.AddBookmarksAsync(eventUpload.DeviceLongId, ConvertReidToVideomanagerFilename(eventUpload.Reid), eventUpload.Bookmarks);
        }

        /// <summary>
        /// Applies the update only while the event is Uploading. It returns null for
        /// PendingComplete so the caller skips its server call, and throws for any other state. An
        /// unknown event id throws from GetEventUpload.
        /// </summary>
        private PushUploadFile UpdateEventUploadWithLock(Guid recordingEventId, string actionForLog, Action<PushUploadFile> updater)
        {
            var deviceLogger = this.GetDeviceLogger();
            PushUploadFile eventUpload;
            lock (this._pendingUploadsCache)
            {
                eventUpload = this.GetEventUpload(recordingEventId);
                switch (eventUpload.State)
                {
                    case PushUploadFileState.Uploading:
                        updater(eventUpload);
                        break;

                    case PushUploadFileState.PendingComplete:
                        deviceLogger.LogWarning("{0}: cannot {1} to completed event", recordingEventId,
                            actionForLog);
                        return null;

                    default:
                        deviceLogger.LogError("{0}: invalid state for {1} {2}", recordingEventId,
                            actionForLog, eventUpload.State);
                        throw new AgentException("Invalid state for " + actionForLog);
                }
            }

            return eventUpload;
        }

        /// <summary>
        /// Upload a file to an active asset upload job.
        /// </summary>
        public async Task UploadFileAsync(Guid recordingEventId, Guid assetId, Stream stream)
        {
            // The event must be Uploading; a PendingComplete event returns without reading the
            // stream.
            var deviceLogger = this.GetDeviceLogger();
            PushUploadFile eventUpload;
            PushUploadAsset assetUpload;
            lock (this._pendingUploadsCache)
            {
                eventUpload = this.GetEventUpload(recordingEventId);
                switch (eventUpload.State)
                {
                    case PushUploadFileState.Uploading: break;

                    case PushUploadFileState.PendingComplete:
                        deviceLogger.LogWarning("{0}: All assets uploaded, ignoring additional upload call for {1}", recordingEventId, assetId);
                        return;

                    default:
                        deviceLogger.LogError("{0}: Invalid upload state for new upload: {1}", recordingEventId, eventUpload.State);
                        throw new AgentException("Not yet ready to upload");
                }

                // AssetsById entries are added by CreateAssetAsync, so the asset must have been
                // declared there first.
                assetUpload = eventUpload.AssetsById[assetId];
                // Moving PendingUpload or UploadFailed to Uploading under the lock claims the
                // upload, so a parallel call for the same asset sees Uploading and returns. Other
                // states, such as Creating, are logged and return without error.
                switch (assetUpload.UploadState)
                {
                    case AssetUploadState.PendingUpload:
                        assetUpload.UploadState = AssetUploadState.Uploading;
                        break;

                    case AssetUploadState.UploadFailed:
                        deviceLogger.LogInformation("{0}: Reattempting upload for previously failed asset {1}", recordingEventId, assetId);
                        assetUpload.UploadState = AssetUploadState.Uploading;
                        break;

                    case AssetUploadState.Uploading:
                        deviceLogger.LogInformation("{0}: Upload for asset {1} is ongoing, not reattempting upload...", recordingEventId, assetId);
                        return;

                    case AssetUploadState.Uploaded:
                        deviceLogger.LogInformation("{0}: Upload for asset {1} is already complete, not reattempting upload...", recordingEventId, assetId);
                        return;

                    default:
                        deviceLogger.LogWarning("{0}: Invalid upload state {1} for asset {2}", recordingEventId, assetUpload.UploadState, assetId);
                        return;
                }
            }

            try
            {
                // The stream goes to the URI stored when the asset was declared.
                await this._agentClient.PutStreamAsync(assetUpload.Uri, stream);
                lock (this._pendingUploadsCache)
                {
                    assetUpload.UploadState = AssetUploadState.Uploaded;
                }
                // CompletePushAsync reads this count to tell whether the session made any
                // progress. It is incremented outside the lock.
                eventUpload.AssetsUploadedInSession++;
            }
            catch (Exception ex)
            {
                deviceLogger.LogError(ex, "Failed upload");
                lock (this._pendingUploadsCache)
                {
                    // UploadFailed lets a later call pass the state check above and retry. The
                    // exception is rethrown to the caller.
                    assetUpload.UploadState = AssetUploadState.UploadFailed;
                }
                throw;
            }
        }

        /// <summary>
        /// Runs synchronously and returns true only for Uploaded. An unknown event or asset id
        /// throws an AgentException.
        /// </summary>
        public bool GetAssetStatusAsync(Guid recordingEventId, Guid assetId)
        {
            var deviceLogger = this.GetDeviceLogger();
            lock (this._pendingUploadsCache)
            {
                var eventUpload = this.GetEventUpload(recordingEventId);
                if (!eventUpload.AssetsById.ContainsKey(assetId))
                {
                    deviceLogger.LogWarning("{0}: Unknown asset ID: {1}",
                        recordingEventId, assetId);
                    throw new AgentException("Unknown asset ID");
                }

                return eventUpload.AssetsById[assetId].UploadState == AssetUploadState.Uploaded;
            }
        }

        /// <summary>
        /// Under the lock, collects the device's cached uploads and removes every event entry plus
        /// the device list. The server cancel calls are then made together after the lock is
        /// released. Failed-upload counters are left in place.
        /// </summary>
        public async Task CancelPushesForDevice(string did)
        {
            IList<PushUploadFile> cancelledUploads;
            var cacheKey = this.FormatDidCacheKey(did);
            lock (this._pendingUploadsCache)
            {
                if (this._pendingUploadsCache.TryGetValue(cacheKey, out List<Guid> eventIds))
                {
                    // Ids whose event entry is no longer in the cache are dropped, so only uploads
                    // still present are cancelled remotely.
                    cancelledUploads = eventIds
                        .Select(x => this._pendingUploadsCache.TryGetValue(x, out PushUploadFile cancelledUpload) ? cancelledUpload : null)
                        .Where(x => x != null)
                        .ToArray();
                    eventIds.ForEach(x => this._pendingUploadsCache.Remove(x));
                }
                else
                {
                    cancelledUploads = Array.Empty<PushUploadFile>();
                }

                this._pendingUploadsCache.Remove(cacheKey);
            }

            if (cancelledUploads.Any())
            {
                var deviceLogger = this.GetDeviceLogger();
                deviceLogger.LogWarning($"Cancelling {cancelledUploads.Count} pending file uploads...");
                // All cancel calls are started; if any of them fails, the exception surfaces once
                // WhenAll finishes.
                await Task.WhenAll(
                    cancelledUploads.Select(
                        x =>
                        {
                            var reidSanitised = ConvertReidToVideomanagerFilename(x.Reid);
                            deviceLogger.LogDebug("Cancelling upload of file `" + reidSanitised + "`");
                            return this._agentClient.CancelFilePushAsync(did, reidSanitised);
                        }
                        ));
            }
        }

        /// <summary>
        /// Returns false while any asset is not yet Uploaded or the state is unknown; in those
        /// cases the event stays cached. Otherwise it polls the server until the push completes or
        /// the timeout passes, then removes the event either way.
        /// </summary>
        public async Task<bool> CompletePushAsync(Guid recordingEventId)
        {
            PushUploadFile eventUpload;
            var deviceLogger = this.GetDeviceLogger();
            Func<CancellationToken, Task> closeCall;
            lock (this._pendingUploadsCache)
            {
                eventUpload = this.GetEventUpload(recordingEventId);

                switch (eventUpload.State)
                {
                    case PushUploadFileState.Uploading:
                        // Every asset in AssetsByFilename must be Uploaded, including those marked
                        // Uploaded from the server's done flags in CreateMultifilePushAsync.
                        var missingAssets = eventUpload.AssetsByFilename.Values.Where(a => a.UploadState != AssetUploadState.Uploaded).ToList();
                        if (missingAssets.Any())
                        {
                            // Only a completion attempt with zero uploads in this session counts
                            // as a failure. For example, four such attempts raise the counter from
                            // 0 to 4, and then the next create with an asset map resets it.
                            if (eventUpload.AssetsUploadedInSession == 0)
                            {
                                var failKey = MakeFailedUploadCacheKey(eventUpload.Reid);
                                // A missing counter leaves prevMissingCount at 0, so the first
                                // failure stores 1.
                                this._pendingUploadsCache.TryGetValue(failKey, out int prevMissingCount);
                                this._pendingUploadsCache.Set(failKey, prevMissingCount + 1);
                            }

                            deviceLogger.LogWarning($"Missing assets for event upload {eventUpload.Reid}, cannot complete. {eventUpload.AssetsUploadedInSession} assets uploaded this session");
                            missingAssets.ForEach(asset => deviceLogger.LogWarning($"Missing asset {asset.VideomanagerId}, upload state is {asset.UploadState}"));
                            return false;
                        }

                        // PendingComplete makes UploadFileAsync ignore further uploads and makes
                        // tag and bookmark calls return without sending. A repeated call arrives
                        // in the PendingComplete case and skips the asset check.
                        eventUpload.State = PushUploadFileState.PendingComplete;
                        break;

                    case PushUploadFileState.PendingComplete:
                        break;

                    default:
                        deviceLogger.LogError("{0}: push unknown push file state {1}",
                            recordingEventId, eventUpload.State);
                        // The event is not removed on this path, so a later call meets the same
                        // state.
                        return false;
                }

                // The closure is built under the lock but only runs after the lock is released.
                closeCall = async cancellationToken =>
                {
                    // Backoff of 500ms initially, doubling on each failure up to a maximum of 10s
                    int backoff = 500;
                    var reidSanitised = ConvertReidToVideomanagerFilename(eventUpload.Reid);
                    bool complete = false;
                    // A null Completed counts as not complete. The delays run 500, 1000, 2000,
                    // 4000 and 8000 ms, which is 15.5 s, then 10 s each, so only about one or two
                    // more polls fit inside the 30 s wait.
                    while (!complete)
                    {
                        var closeResponse = await _agentClient.CompleteFilePushAsync(eventUpload.DeviceLongId, reidSanitised);
                        complete = closeResponse.Completed.GetValueOrDefault();
                        if (!complete)
                        {
                            await Task.Delay(backoff, cancellationToken);
                            backoff = Math.Min(backoff * 2, 10000);
                        }
                    }
                };
            }

            // Any exception other than a timeout, such as one from the completion call, leaves
            // this method before the removal below.
            var success = false;
            using var closeCancel = new CancellationTokenSource();
            try
            {
                // WaitAsync ends the wait with a TimeoutException after PushCompleteTimeout
                // seconds, and the completion loop is then cancelled. The failure counter is
                // cleared only when the completion loop reaches a completed response.
                await closeCall(closeCancel.Token).WaitAsync(TimeSpan.FromSeconds(PushCompleteTimeout));
                success = true;

                // Only reset the failed-events counter if an event completes
                this._pendingUploadsCache.Remove(MakeFailedUploadCacheKey(eventUpload.Reid));
            }
            catch (TimeoutException timeout)
            {
                // Cancelling interrupts only the Task.Delay; a completion call already in flight
                // receives no token and runs to its end.
                closeCancel.Cancel();
                deviceLogger.LogError(timeout, "{0}: failed to complete push within {1} seconds of completing all uploads", recordingEventId, PushCompleteTimeout);
            }

            // The event is removed whether or not the server completed, so retrying after a
            // timeout needs a new CreateMultifilePushAsync.
            lock (this._pendingUploadsCache)
            {
                deviceLogger.LogDebug($"Removing recording event {recordingEventId}");
                this.RemoveRecordingEventFromCache(eventUpload.DeviceLongId, recordingEventId);
            }

            return success;
        }

        /// <summary>
        /// Convert an event REID to the file name used for the push upload.
        /// </summary>
        public static string ConvertReidToVideomanagerFilename(string reid)
        {
            // A null REID gives null rather than throwing.
            if (reid == null)
            {
                return null;
            }

            // Every colon becomes a hyphen and ".wge" is appended, so "a:b:c" becomes "a-b-c.wge".
            return reid.Replace(":", "-") + ".wge";
        }

        /// <summary>
        /// Callers mostly already hold the cache lock. C# locks are re-entrant for the same thread,
        /// so this nested lock does not block.
        /// </summary>
        private PushUploadFile GetEventUpload(Guid recordingEventId)
        {
            var deviceLogger = this.GetDeviceLogger();
            // 🔴Lock access to _pendingUploadsCache to prevent multiple threads interacting with it simultaneously
            lock (this._pendingUploadsCache)
            {
                // An evicted or removed event, or one never created, throws an AgentException.
                if (this._pendingUploadsCache.TryGetValue(recordingEventId, out PushUploadFile eventUpload))
                    return eventUpload;

                deviceLogger.LogWarning("Unknown recording event ID: {0}", recordingEventId);
                throw new AgentException("Unknown recording event ID");
            }
        }

        /// <summary>
        /// A new scope is created on every call and disposed on return, while the resolved logger
        /// is still returned and used by the caller.
        /// </summary>
        private IDeviceLogger GetDeviceLogger()
        {
            using var scope = this._serviceScopeFactory.CreateScope();
            return scope.ServiceProvider.GetRequiredService<IDeviceLogger<AgentFilePushManager>>();
        }

        /// <summary>
        /// Prefixed so device keys cannot collide with the Guid event keys or the string counter
        /// keys, for example "did:X".
        /// </summary>
        private string FormatDidCacheKey(string did) => "did:" + did;

        /// <summary>
        /// Stores the event under its id and appends the id to the device's list. The list is
        /// changed in place through the reference held in the cache, with no second Set needed.
        /// </summary>
        private void AddRecordingEventToCache(string did, Guid recordingEventId, PushUploadFile data)
        {
            var cacheKey = this.FormatDidCacheKey(did);

            // 🔴Lock access to _pendingUploadsCache to prevent multiple threads interacting with it simultaneously
            lock (this._pendingUploadsCache)
            {
                this._pendingUploadsCache.Set(recordingEventId, data);
                if (this._pendingUploadsCache.TryGetValue(cacheKey, out List<Guid> uploads))
                {
                    uploads.Add(recordingEventId);
                    return;
                }

                uploads = new List<Guid> { recordingEventId };
                this._pendingUploadsCache.Set(cacheKey, uploads);
            }
        }

        /// <summary>
        /// Removes the id from the device's list and drops the device key once the list is empty,
        /// then removes the event entry itself. Both steps do nothing when the keys are absent.
        /// </summary>
        private void RemoveRecordingEventFromCache(string did, Guid recordingEventId)
        {
            var cacheKey = this.FormatDidCacheKey(did);

            // 🔴Lock access to _pendingUploadsCache to prevent multiple threads interacting with it simultaneously
            lock (this._pendingUploadsCache)
            {
                if (this._pendingUploadsCache.TryGetValue(cacheKey, out List<Guid> uploads))
                {
                    uploads.Remove(recordingEventId);
                    if (!uploads.Any())
                    {
                        this._pendingUploadsCache.Remove(cacheKey);
                    }
                }

                this._pendingUploadsCache.Remove(recordingEventId);
            }
        }

    }
}
