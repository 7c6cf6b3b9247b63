/*
 * General network settings plus an Lte child element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles;

public class VehicleNetworkConfiguration : NetworkConfiguration
{
    [XmlElement]
    public LteConfiguration Lte { get; set; }
}
