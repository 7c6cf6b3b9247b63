/*
 * Immutable record marking an offset, with an optional label and source.
 */
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.Agent.Models;

public record ExternalAgentFilePushBookmarkModel(long Offset, string Label = null,
    AgentBookmarkSource Source = AgentBookmarkSource.WG);
