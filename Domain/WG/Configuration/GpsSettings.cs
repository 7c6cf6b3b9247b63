/*
 * Holds GPS options for XML serialization: the two nullable options are written only when they
 * have a value, and ForceOff is always written.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class GpsSettings
{
    [XmlElement] 
    public OutputFormat? OutputFormat { get; set; }

    [SuppressMessage("Style", "IDE0060", Justification = "Needed by xml serializer")]
    [SuppressMessage("Usage", "CA1822:Mark members as static", Justification = "Needed by xml serializer")]
    public bool ShouldSerializeOutputFormat() => OutputFormat.HasValue;

    [XmlElement] 
    public bool? IncludeSpeedInMetadata { get; set; }

    [SuppressMessage("Style", "IDE0060", Justification = "Needed by xml serializer")]
    [SuppressMessage("Usage", "CA1822:Mark members as static", Justification = "Needed by xml serializer")]
    public bool ShouldSerializeIncludeSpeedInMetadata() => IncludeSpeedInMetadata.HasValue;

    [XmlElement] 
    public bool ForceOff { get; set; }
}
