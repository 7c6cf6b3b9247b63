/*
 * Automatic power on and off switches.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class PowerBehavior
{
    [XmlElement]
    public bool AutoOff { get; set; }

    [XmlElement]
    public bool AutoOn { get; set; }

    /// <summary>
    /// Written under the abbreviated element name AllowSysPowerOffWhenVehOn, not the property name.
    /// </summary>
    [XmlElement("AllowSysPowerOffWhenVehOn")]
    public bool AllowSystemPowerOffWhenVehicleOn { get; set; }
}
