/*
 * Response record carrying the list of chunk upload entries for an added asset.
 */
using System.Collections.Generic;

namespace Minotor.Boundary.Agent.Models;

public record ExternalAgentFilePushAddAssetResponseModel(IList<ExternalAgentFilePushChunkUploadModel> Chunks);
