using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

/// <summary>
/// Both values are kept as strings, so nothing here checks that they parse as a TimeSpan.
/// </summary>
public class PowerDetails
{
    /// <summary>
    /// Uses the TimeSpan string format.
    /// </summary>
    [XmlElement]
    public string ButtonInactivity { get; set; }

    /// <summary>
    /// Uses the TimeSpan string format.
    /// </summary>
    [XmlElement]
    public string MotionInactivity { get; set; }
}
