/*
 * Charger state values for a device, with an explicit unknown member.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum ChargerStatus
    {
        full,
        charging,
        unknown
    }
}
