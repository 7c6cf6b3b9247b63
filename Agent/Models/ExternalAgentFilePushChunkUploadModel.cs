/*
 * Chunk upload details: every member is optional and defaults to null.
 */
namespace Minotor.Boundary.Agent.Models;

public record ExternalAgentFilePushChunkUploadModel(string Url = null, long? Offset = null, long? Size = null);
