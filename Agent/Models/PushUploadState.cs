/*
 * Upload states for a pushed file; UPLOAD_PENDING is the zero value.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum PushUploadState
    {
        UPLOAD_PENDING,
        POST_PROCESSING,
        PROCESSED
    }
}
