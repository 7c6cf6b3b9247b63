/*
 * Device power source; battery is the only declared value here.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum PowerStatus
    {
        battery
    }
}
