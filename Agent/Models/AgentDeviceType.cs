/*
 * Device models an agent can report; unknown is the zero default value.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum AgentDeviceType
    {
        unknown,
        m500,
        m500e,
        v700,
        svx
    }
}
