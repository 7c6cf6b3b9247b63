/*
 * Contract for agency-scoped recording events. An event is created, then tags, bookmarks and
 * assets are added to it, and finally it is completed. Each asset operation has two overloads, one
 * with an int streamNumber and one without, so calls on the same asset should use the same form
 * throughout.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;

using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Services.WG
{
    public interface IRecordingEventService
    {
        /// <summary>
        /// The result type is separate from the RecordingEventStatus that completion returns.
        /// </summary>
        Task<CreateRecordingEventResult> CreateRecordingEventAsync(Guid agencyId, RecordingEvent recordingEvent);
        Task<RecordingEventStatus> CompleteRecordingEventAsync(Guid agencyId, Guid recordingEventId);
        
        Task CreateRecordingEventTagsAsync(Guid agencyId, Guid recordingEventId, IList<RecordingEventTag> tags);
        Task CreateRecordingEventBookmarksAsync(Guid agencyId, Guid recordingEventId, IList<RecordingEventBookmark> bookmarks);

        /// <summary>
        /// Creating an asset takes a resource uri as well as the asset model, and returns an asset
        /// whose id the later upload, status and complete calls take.
        /// </summary>
        Task<RecordingEventAsset> CreateAssetAsync(Guid agencyId, Guid recordingEventId, string resourceUri, RecordingEventAsset asset);
        Task<RecordingEventAsset> CreateAssetAsync(Guid agencyId, Guid recordingEventId, string resourceUri, int streamNumber, RecordingEventAsset asset);

        /// <summary>
        /// Sends the asset's bytes from the stream and returns the asset status, which can also be
        /// read later through GetAssetStatusAsync.
        /// </summary>
        Task<RecordingEventAssetStatus> UploadAssetAsync(Guid agencyId, Guid recordingEventId, Guid assetId, string filename, Stream stream);
        Task<RecordingEventAssetStatus> UploadAssetAsync(Guid agencyId, Guid recordingEventId, int streamNumber, Guid assetId, string filename, Stream stream);

        Task<RecordingEventAssetStatus> GetAssetStatusAsync(Guid agencyId, Guid recordingEventId, Guid assetId);
        Task<RecordingEventAssetStatus> GetAssetStatusAsync(Guid agencyId, Guid recordingEventId,int streamNumber, Guid assetId);

        /// <summary>
        /// Ends the asset creation that CreateAssetAsync began, and returns the asset's final
        /// status.
        /// </summary>
        Task<RecordingEventAssetStatus> CompleteCreateAssetAsync(Guid agencyId, Guid recordingEventId, Guid assetId);
        Task<RecordingEventAssetStatus> CompleteCreateAssetAsync(Guid agencyId, Guid recordingEventId, int streamNumber, Guid assetId);
    }
}
