/*
 * Lists the stages an asset can be in, from PendingCreate to Uploaded or UploadFailed.
 */
namespace Minotor.Boundary.Agent;

public enum AssetUploadState
{
    PendingCreate,
    Creating,
    PendingUpload,
    Uploading,
    Uploaded,
    UploadFailed
}
