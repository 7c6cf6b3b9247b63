/*
 * Kind of external agent; boundary is the only declared value.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum ExternalAgentType
    {
        boundary
    }
}
