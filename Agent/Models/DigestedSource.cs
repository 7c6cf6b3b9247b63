/*
 * Source a digest was taken from; ORIGINAL is its one value.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum DigestedSource
    {
        ORIGINAL
    }
}
