/*
 * Request to create a feed; the maximum event time and server state are optional.
 */
namespace Minotor.Boundary.Agent.Models;

public record CreateFeedRequestModel(int MinEventTimeMs, int? MaxEventTimeMs = null, bool ServerState = false);
