/*
 * Sound alert choices: off, a single chime, or a double chime.
 */
namespace Minotor.Boundary.Domain.WG
{
    public enum BwcPrefsSoundAlertType
    {
        Off,
        SingleChime,
        DoubleChime
    }
}
