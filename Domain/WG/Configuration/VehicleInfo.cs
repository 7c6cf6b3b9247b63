/*
 * Single-field wrapper that places the vehicle ID inside a VehicleInfo element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class VehicleInfo
{
    [XmlElement]
    public string VehicleId { get; set; }
}
