/*
 * Automatic on/off flags; the third property is written under the shorter element name
 * AllowSysPowerOffWhenVehOn.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class PowerBehavior
{
    [XmlElement]
    public bool AutoOff { get; set; }

    [XmlElement]
    public bool AutoOn { get; set; }

    [XmlElement("AllowSysPowerOffWhenVehOn")]
    public bool AllowSystemPowerOffWhenVehicleOn { get; set; }
}
