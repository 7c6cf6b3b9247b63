/*
 * Request record carrying agent, Did and file identifiers with tags given as string key-value
 * pairs.
 */
using System.Collections.Generic;

namespace Minotor.Boundary.Agent.Models;

public record ExternalAgentFilePushAddTagsRequestModel(
        string AgentId,
        string Did,
        string FileId,
        IDictionary<string, string> Tags);
