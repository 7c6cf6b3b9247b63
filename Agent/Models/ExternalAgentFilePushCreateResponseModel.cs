/*
 * Record grouping a push upload state with its chunk upload elements and its assets keyed by
 * string.
 */
using System.Collections.Generic;

namespace Minotor.Boundary.Agent.Models;

public record ExternalAgentFilePushCreateResponseModel
{
    public PushUploadState State;
    /// <summary>
    /// Record equality compares these collection references, not the items inside them.
    /// </summary>
    public IList<ExternalAgentFilePushChunkUploadModel> Elements;
    public IDictionary<string, ExternalAgentFilePushAssetModel> Assets;
}
