/*
 * The two states a push upload file can be in: Uploading or PendingComplete.
 */
namespace Minotor.Boundary.Agent;

public enum PushUploadFileState
{
    Uploading,
    PendingComplete
}
