/*
 * SVX power element holding the status LED flag and the charge-only autoboot flag.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;

public class SvxPowerSettings
{
    [XmlElement]
    public bool StatusLedOn { get; set; }

    [XmlElement]
    public bool AutobootChargeOnly { get; set; }
}
