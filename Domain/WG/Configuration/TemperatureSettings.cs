/*
 * Wraps the temperature unit string in its own element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class TemperatureSettings
{
    [XmlElement]
    public string TemperatureUnits { get; set; }
}
