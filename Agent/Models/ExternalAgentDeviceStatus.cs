/*
 * Connection state of a device as seen by an external agent.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum ExternalAgentDeviceStatus
    {
        CONNECTED,
        DISCONNECTED
    }
}
