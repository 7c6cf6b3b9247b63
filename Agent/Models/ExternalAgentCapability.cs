/*
 * Capability names for an external agent, spelled as lower-case identifiers.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum ExternalAgentCapability
    {
        get_state_capture,
        assign,
        web_rtc,
        ws_stream,
        ratf,
        rec_ctl
    }
}
