/*
 * The possible sources of a bookmark: BUTTON, BOOKMARK_FILE or WG.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum AgentBookmarkSource
    {
        BUTTON,
        BOOKMARK_FILE,
        WG
    }
}
