/*
 * Alert choices for body-worn preferences: off, vibrate, sound, or both.
 */
namespace Minotor.Boundary.Domain.WG
{
    public enum BwcPrefsAlertType
    {
        Off,
        Vibrate,
        Sound,
        VibrateAndSound
    }
}
