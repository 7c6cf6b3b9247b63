/*
 * Immutable request carrying one file element and its digest, identified by AgentId, Did and
 * FileId.
 */
namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentFilePushAddAssetRequestModel(
        string AgentId,
        string Did,
        string FileId,
        ExternalAgentFileElementModel Asset,
        DigestModel Digest
    );
}
