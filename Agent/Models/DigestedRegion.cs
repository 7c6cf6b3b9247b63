/*
 * Part of a file a digest covers; FILE is its one value.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum DigestedRegion
    {
        FILE
    }
}
