/*
 * Two-valued auto-export switch stored as a short: Disabled is 0 and Enabled is 1.
 */
namespace Minotor.Boundary.Domain
{
    public enum AutoExportMode : short
    {
        Disabled = 0,
        Enabled = 1
    }
}
