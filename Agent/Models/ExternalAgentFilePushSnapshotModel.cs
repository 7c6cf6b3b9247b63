/*
 * Immutable positional record pairing a long offset with a file name.
 */
namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentFilePushSnapshotModel(long Offset, string FileName);
}
