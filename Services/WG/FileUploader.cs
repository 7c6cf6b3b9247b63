/*
 * Uploads device files to the storage agent in two steps. CreateFileUploadAsync stores a pending
 * FileUpload under a new Guid in the memory cache, with an expiry of one hour by default.
 * UploadFileAsync takes that entry and creates a file push on the agent. It stores the returned
 * URL, puts the stream to that URL, completes the push and then drops the entry.
 * UpdateFileUploadAsync can record a URI on an entry while it is still pending. Every cache access
 * locks the cache object itself.
 */
using Minotor.Boundary;
using Minotor.Boundary.Agent;
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services.Logging;
using Microsoft.Extensions.Caching.Memory;
using System.Collections.Generic;
using static Minotor.Boundary.Utils.CollectionUtils;

namespace Minotor.Boundary.Services.WG;

public class FileUploader : IFileUploader
{
    public const int DefaultCacheValidityDurationSec = 3600; // 1 hour

    private readonly IAgentClient _agentClient;
    private readonly IMemoryCache _uploadCache;
    private readonly IDeviceLogger<FileUploader> _logger;
    /// <summary>
    /// Each entry expires this many seconds after it is created, and the time is not extended by
    /// later reads or updates.
    /// </summary>
    private readonly int _cacheValidityDurationSec;

    public FileUploader(
        IAgentClient agentClient, 
        IMemoryCache uploadCache,
        IDeviceLogger<FileUploader> logger,
        int cacheValidityDurationSec = DefaultCacheValidityDurationSec)
    {
        _agentClient = agentClient;
        _uploadCache = uploadCache;
        _logger = logger;
        _cacheValidityDurationSec = cacheValidityDurationSec;
    }

    public Task<FileUpload> CreateFileUploadAsync(string did, string sourceFilename, string? targetFilename = null)
    {
        _logger.LogDebug($"Creating File Upload for device did '{did}' and file name '{sourceFilename}'");

        // Create the upload entry with unique ID and store it in memory cache
        var fileUpload = CreateFileUpload(did, sourceFilename, targetFilename ?? sourceFilename);
        
        // All reads, writes and removals lock this same cache instance, so an update to one entry
        // cannot interleave with its lookup or removal.
        lock (_uploadCache)
        {
            _uploadCache.Set(fileUpload.Id, fileUpload, TimeSpan.FromSeconds(_cacheValidityDurationSec));
        }

        return Task.FromResult(fileUpload);
    }
    
    public async Task UploadFileAsync(Guid fileUploadId, Stream stream, long size)
    {
        // Find the exiting upload entry
        FileUpload fileUpload;
        lock (_uploadCache)
        {
            // An id that was never created, or that has passed its validity period, throws
            // DeviceSessionException before any agent call is made.
            if (!_uploadCache.TryGetValue(fileUploadId, out FileUpload? uploadFile))
            {
                throw new DeviceSessionException($"File Upload '{fileUploadId}' has not been created yet");
            }
            
            // The entry stays cached during the upload, so if a later step throws it remains until
            // expiry and the same id can be used again.
            fileUpload = uploadFile;
        }
        
        // Create new file push on storage service
        var file = new ExternalAgentFileModel
        {
            DeviceFile = fileUpload.SourceFileName,
            ImportFile = fileUpload.TargetFileName,
            Size = size,
            StartTimestamp = DateTime.Now
        };
        
        _logger.LogDebug($"Creating file push for device '{fileUpload.Did}'...");
        // The push is created with empty digest and string dictionaries, and its response must
        // carry the upload URL.
        var response = await _agentClient.CreateFilePushAsync(fileUpload.Did, file, new Dictionary<string, DigestModel>(), new Dictionary<string, string>());

        // Update upload entry with response info etc,
        UpdateFileUpload(fileUpload, response);
        
        // Upload file
        _logger.LogDebug($"Uploading file '{fileUpload.SourceFileName}' to '{fileUpload.Uri}' as '{fileUpload.TargetFileName}'...");
        // The upload uses the URL that UpdateFileUpload has just set from the push response, so
        // the push must be created before this call.
        await _agentClient.PutStreamAsync(fileUpload.Uri, stream);
        
        // Complete file push
        await _agentClient.CompleteFilePushAsync(fileUpload.Did, fileUpload.SourceFileName);
        
        // Remove upload from cache
        lock (_uploadCache)
        {
            // The entry is removed only after the push completes, so a failed upload leaves it
            // retrievable until it expires.
            _uploadCache.Remove(fileUploadId);
        }
    }

    public Task UpdateFileUploadAsync(Guid fileUploadId, string uri)
    {
        lock (_uploadCache)
        {
            // Once uploaded (or expired) the entry is gone and there is nothing left to record on.
            if (!_uploadCache.TryGetValue(fileUploadId, out FileUpload? fileUpload))
            {
                _logger.LogDebug($"File Upload '{fileUploadId}' is no longer pending, Uri '{uri}' not recorded");
                return Task.CompletedTask;
            }

            // The cached object is changed in place, but a later UploadFileAsync still replaces
            // this Uri with the URL from the push response.
            fileUpload.Uri = uri;
        }

        _logger.LogDebug($"File Upload '{fileUploadId}' updated with Uri '{uri}'");
        return Task.CompletedTask;
    }

    private static Guid GenerateId()
    {
        return Guid.NewGuid();
    }
    
    /// <summary>
    /// CreateFileUploadAsync passes the source name as the target whenever no target is given, so
    /// both names are always set.
    /// </summary>
    private static FileUpload CreateFileUpload(string did, string sourceFilename, string targetFilename) => new(GenerateId(), did, sourceFilename) { TargetFileName = targetFilename };

    private static void UpdateFileUpload(FileUpload fileUpload, ExternalAgentFilePushCreateResponseModel response)
    {
        // Only the first element's Url is used. When HasAny reports no elements, or that Url is
        // empty, InvalidDataException stops the upload before any data is sent.
        if (!response.Elements.HasAny() || string.IsNullOrEmpty(response.Elements[0].Url))
        {
            throw new InvalidDataException("Create File Push response did not return file upload URI");
        }

        fileUpload.Uri = response.Elements[0].Url;
    }
}
