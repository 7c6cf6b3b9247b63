/*
 * Shared system settings plus the three auxiliary output strings held in ExternalOutputs.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500E;

public class M500ESystemInfo : SystemInfo
{
    [XmlElement]
    public ExternalOutputs ExternalOutputs { get; set; }
}
