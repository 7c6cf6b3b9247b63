/*
 * Request record carrying agent, Did and file identifiers along with the bookmarks to add.
 */
using System.Collections.Generic;

namespace Minotor.Boundary.Agent.Models;

public record ExternalAgentFilePushAddBookmarksRequestModel(
        string AgentId,
        string Did,
        string FileId,
        IList<ExternalAgentFilePushBookmarkModel> Bookmarks);
