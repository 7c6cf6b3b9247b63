/*
 * Brightness as text plus an auto-adjust flag; OfficerPreferences refers to this type.
 */
namespace Minotor.Boundary.Domain.M500;

public class DisplaySettings
{
    public string DisplayBrightness { get; set; }
    public bool AutoAdjust { get; set; }
}
