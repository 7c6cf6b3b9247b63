/*
 * Container element for the smart control switch and its platform attribute.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles;

public class Collaboration
{
    [XmlElement]
    public SmartControlEnabledElement SmartControlEnabled { get; set; }
}
