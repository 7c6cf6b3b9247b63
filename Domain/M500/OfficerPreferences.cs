/*
 * Officer display options: brightness, temperature and speed unit strings, and flags for auto
 * deployment and ALPR bounding boxes.
 */
namespace Minotor.Boundary.Domain.M500;

public class OfficerPreferences
{
    /// <summary>
    /// Resolves to the DisplaySettings type in this namespace, not the configuration type of the
    /// same name.
    /// </summary>
    public DisplaySettings DisplaySettings { get; set; }

    public string DisplayTemperatureUnit { get; set; }

    public string DisplaySpeedUnit { get; set; }

    public bool AutomaticDeployment { get; set; }

    public bool AlprBoundingBoxesEnabled { get; set; }
}
