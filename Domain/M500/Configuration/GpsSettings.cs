/*
 * GPS output format as free text, plus a flag that adds speed to metadata.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class GpsSettings
{
    [XmlElement]
    public string OutputFormat { get; set; }

    [XmlElement]
    public bool IncludeSpeedInMetadata { get; set; }
}
