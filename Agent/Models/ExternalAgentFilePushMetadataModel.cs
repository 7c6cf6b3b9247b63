/*
 * Positional record holding digests and tags keyed by string; the bookmark and snapshot lists are
 * optional and stay null when omitted.
 */
using System.Collections.Generic;

namespace Minotor.Boundary.Agent.Models
{
    public record ExternalAgentFilePushMetadataModel(
        IDictionary<string, DigestModel> Digests,
        IDictionary<string, string> Tags,
        IList<ExternalAgentFilePushBookmarkModel> Bookmarks = null,
        IList<ExternalAgentFilePushSnapshotModel> Snapshots = null);
}
