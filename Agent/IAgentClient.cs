/*
 * Contract for the agent's calls to the remote server. It covers login and registration, status
 * posts, the event feed, file pushes with their assets, tags and bookmarks, firmware download, the
 * ECMS public key and connection info.
 */
namespace Minotor.Boundary.Agent;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Domain.WG;

public interface IAgentClient
{
    Task LoginAsync(string serverUri, string authHeader);

    Task RegisterAsync();

    Task PostStatusAsync(ExternalAgentStatusModel status);

    Task CreateFeedAsync();

    Task SubscribeAsync();

    /// <summary>
    /// Starts polling at eventId. Each raw feed string is handed to processFeedEventsAsync, whose
    /// int? result goes back to the implementation, and the token allows the poll to be cancelled.
    /// </summary>
    Task PollFeedAsync(int eventId, Func<string, Task<int?>> processFeedEventsAsync, CancellationToken cancellationToken);

    /// <summary>
    /// Starts a push for a device file, with its digests and tags; bookmarks and snapshots may be
    /// left null.
    /// </summary>
    Task<ExternalAgentFilePushCreateResponseModel> CreateFilePushAsync(
        string did, 
        ExternalAgentFileModel fileModel, 
        IDictionary<string, DigestModel> digests, 
        IDictionary<string, string> tags, 
        IList<ExternalAgentFilePushBookmarkModel> bookmarks = null, 
        IList<ExternalAgentFilePushSnapshotModel> snapshots = null);

    Task<ExternalAgentFilePushAddAssetResponseModel> AddAssetAsync(
        string did,
        string reid,
        ExternalAgentFileElementModel assetModel,
        DigestModel digest);

    Task UpdateOfficerPreferences(long officerId, DeviceType deviceType, string deviceSubType, string data);

    /// <summary>
    /// Returns the length together with a task for the stream, so the stream can be awaited
    /// separately from the call itself. subImageId defaults to "file".
    /// </summary>
    Task<(Task<Stream> stream, long length)> GetFirmwareAsync(string imageId, string deviceDid, string subImageId = "file");

    Task AddTagsAsync(string did, string reid, IDictionary<string, string> tags);

    Task AddBookmarksAsync(string did, string reid, IList<ExternalAgentFilePushBookmarkModel> bookmarks);

    Task CancelFilePushAsync(string did, string fileId);

    Task<ExternalAgentFilePushCompleteResponseModel> CompleteFilePushAsync(string did, string reid);

    Task PutStreamAsync(string fileUploadUri, Stream stream);

    Task<EcmsPublicKeyModel> GetEcmsPublicKeyAsync();

    Task<byte[]> GetConnectionInfoAsync();
}
