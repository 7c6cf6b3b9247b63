/*
 * Gathers one recording event's assets, tags, bookmarks and snapshots for a push upload and turns
 * them into the request models sent onward. Assets are indexed by filename and by a
 * stream-prefixed id. Adding a filename that is already present refreshes that entry instead of
 * adding a second one. Bookmark and snapshot times are stored as millisecond offsets from the
 * start timestamp given at construction. BuildCreateFileRequest and BuildDigestMap read only the
 * assets added so far, so add assets before calling them.
 */
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Domain.WG;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minotor.Boundary.Agent
{
    public class PushUploadFile
    {
        public string DeviceLongId { get; }
        public string Reid { get; }
        public Guid RecordingEventId { get; set; }
        public Dictionary<Guid, PushUploadAsset> AssetsById { get; }
        public Dictionary<string, PushUploadAsset> AssetsByFilename { get; }
        public Dictionary<string, PushUploadAsset> AssetsByVideomanagerId { get; }
        public PushUploadFileState State { get; set; }
        public Dictionary<string, string> Tags { get; }

        public IList<ExternalAgentFilePushBookmarkModel> Bookmarks { get; set; }
        public IList<ExternalAgentFilePushSnapshotModel> Snapshots { get; set; }
        public string OwnerUsername { get; init; }

        public int AssetsUploadedInSession { get; set; }

        /// <summary>
        /// Passed through as the request's Size; it is not recomputed from the asset sizes.
        /// </summary>
        private long TotalSize { get; }

        /// <summary>
        /// Used as the baseline for bookmark and snapshot offsets, and also sent as the request's
        /// start time.
        /// </summary>
        private DateTime StartTimestamp { get; }

        public PushUploadFile(string deviceLongId, string reid, Guid recordingEventId, DateTime startTimestamp,
            long totalSize)
        {
            DeviceLongId = deviceLongId;
            Reid = reid;
            RecordingEventId = recordingEventId;
            StartTimestamp = startTimestamp;

            AssetsById = new Dictionary<Guid, PushUploadAsset>();
            AssetsByFilename = new Dictionary<string, PushUploadAsset>();
            AssetsByVideomanagerId = new Dictionary<string, PushUploadAsset>();
            Tags = new Dictionary<string, string>();

            TotalSize = totalSize;
        }

        /// <summary>
        /// Every asset in the batch gets the same stream number; filenames that are already present
        /// take AddAsset's update path.
        /// </summary>
        public void AddAssets(IEnumerable<RecordingEventAsset> assets, int? streamNumber = null)
        {
            foreach (var asset in assets)
            {
                AddAsset(asset, streamNumber);
            }
        }

        public PushUploadAsset AddAsset(RecordingEventAsset asset, int? streamNumber)
        {
            // Filename is the deduplication key, so a repeated file updates the existing entry in
            // place.
            if (AssetsByFilename.TryGetValue(asset.FileName, out var pushUploadAsset))
            {
                pushUploadAsset.Size = asset.FileSize;

                // A null hash keeps any earlier digest rather than clearing it.
                if (asset.DigitalHash != null)
                    pushUploadAsset.UpdateDigest(asset.DigitalHashType, asset.DigitalHash);

                // A known file may not move to another stream: if it was added with stream 1
                // ("Stream1/a.mp4") and is added again with no stream ("a.mp4"), this throws.
                var newVmId = PushUploadAsset.GetVideomanagerId(asset.FileName, streamNumber);
                if (pushUploadAsset.VideomanagerId != newVmId)
                    throw new DataIntegrityException(
                        $"VideoManager ID for asset {asset.FileName} has changed from {pushUploadAsset.VideomanagerId} to {newVmId}, can't continue");

                return pushUploadAsset;
            }

            var newPushUploadAsset =
                new PushUploadAsset(asset.FileName, asset.FileSize, asset.DigitalHashType, asset.DigitalHash, streamNumber);
            // Both indexes hold the same object, so an update made through one index shows in the
            // other.
            AssetsByFilename[newPushUploadAsset.Filename] = newPushUploadAsset;
            AssetsByVideomanagerId[newPushUploadAsset.VideomanagerId] = newPushUploadAsset;
            return newPushUploadAsset;
        }

        public void AddTags(IEnumerable<RecordingEventTag> tags)
        {
            foreach (var tag in tags)
            {
                // A later tag with the same Field overwrites the earlier value.
                Tags[tag.Field] = tag.Value;
            }
        }

        public void SetBookmarks(IEnumerable<RecordingEventBookmark> bookmarks)
        {
            // Example: a bookmark 2.5 s after the start becomes 2500. A bookmark before the start
            // gives a negative offset, and the cast drops fractional milliseconds.
            Bookmarks = bookmarks.Select(bookmark => new ExternalAgentFilePushBookmarkModel(
                    (long)(bookmark.Time - StartTimestamp).TotalMilliseconds,
                    bookmark.Label,
                    AgentBookmarkSource.WG
                ))
                .ToList();
        }

        public void SetSnapshots(IEnumerable<RecordingEventSnapshot> snapshots)
        {
            // Offsets are computed as for bookmarks: milliseconds from the start timestamp,
            // truncated.
            Snapshots = snapshots.Select(snapshot => new ExternalAgentFilePushSnapshotModel(
                    (long)(snapshot.Time - StartTimestamp).TotalMilliseconds,
                    snapshot.Name
                ))
                .ToList();
        }

        public ExternalAgentFileModel BuildCreateFileRequest()
        {
            // DeviceFile and ImportFile are the same name derived from Reid. Operator is null for
            // a blank username. ContainsBookmarks is true only when Bookmarks is non-null and has
            // at least one entry.
            return new ExternalAgentFileModel
            {
                DeviceFile = AgentFilePushManager.ConvertReidToVideomanagerFilename(Reid),
                ImportFile = AgentFilePushManager.ConvertReidToVideomanagerFilename(Reid),
                Size = TotalSize,
                Elements = AssetsByFilename.Values.Select(asset => asset.CreateAgentModel()).ToList(),
                Operator = string.IsNullOrWhiteSpace(OwnerUsername)
                    ? null
                    : new DeviceOperatorMetadata(OwnerUsername, null),
                StartTimestamp = StartTimestamp,
                RecordingUuid = RecordingEventId.ToString(),
                ContainsBookmarks = Bookmarks is { Count: > 0 }
            };
        }

        public Dictionary<string, DigestModel> BuildDigestMap()
        {
            // Assets with no supported digest are left out. ToDictionary throws if two assets
            // share a VideomanagerId.
            return AssetsByFilename.Values.Where(x => x.Digest != null).ToDictionary(x => x.VideomanagerId, x => x.Digest);
        }
    }

    /// <summary>
    /// Holds one file of the upload: its size, its optional digest and its fixed stream-qualified
    /// id.
    /// </summary>
    public class PushUploadAsset
    {
        public string Uri { get; set; }
        public AssetUploadState UploadState { get; set; }

        internal string Filename { get; }
        public long Size { get; set; }
        public DigestModel Digest { get; set; }

        public string VideomanagerId { get; }

        public PushUploadAsset(string filename, long size, HashType hashType, string hash, int? streamNumber)
        {
            Filename = filename;
            Size = size;

            VideomanagerId = GetVideomanagerId(filename, streamNumber);

            // With no hash, Digest stays null, and the asset is left out of the digest map.
            if (hash == null)
                return;

            UpdateDigest(hashType, hash);
        }

        /// <summary>
        /// Example: "a.mp4" with stream 2 gives "Stream2/a.mp4"; with a null stream it stays
        /// "a.mp4".
        /// </summary>
        public static string GetVideomanagerId(string filename, int? streamNumber)
        {
            var result = "";
            if (streamNumber.HasValue)
                result += $"Stream{streamNumber}/";

            result += filename;

            return result;
        }

        public ExternalAgentFileElementModel CreateAgentModel()
        {
            // The stream-qualified id fills both name fields of the element.
            return new ExternalAgentFileElementModel(VideomanagerId, VideomanagerId, Size);
        }

        public void UpdateDigest(HashType hashType, string hash)
        {
            var digestType = ConvertDigestTypeForVm(hashType);
            // Hash types other than MD5 and SHA256 leave any existing Digest unchanged.
            if (digestType == null)
                return;

            Digest = new DigestModel(hash, digestType.Value, DigestedRegion.FILE, DigestedSource.ORIGINAL);
        }

        private static DigestType? ConvertDigestTypeForVm(HashType hashType)
        {
            return hashType switch
            {
                HashType.MD5 => DigestType.MD5,
                HashType.SHA256 => DigestType.SHA_256,
                _ => null
            };
        }
    }
}
