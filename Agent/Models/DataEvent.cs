/*
 * Data event kind declaring no named values, so only zero exists.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum DataEvent
    {
    }
}
