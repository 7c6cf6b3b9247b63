using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500E;

/// <summary>
/// Device configuration for M500E cameras that are configured as an external output device.
/// </summary>
/// <remarks>
/// Modeled after the email with subject "M500-E configuration - external output control", dated: 2 February 2022.
/// </remarks>
public class ExternalOutputs
{
    /// <summary>
    /// The outputs are free-form strings, and nothing here checks their values. An unset output
    /// writes no element.
    /// </summary>
    [XmlElement]
    public string AuxOutput1 { get; set; }

    [XmlElement]
    public string AuxOutput2 { get; set; }

    [XmlElement]
    public string AuxOutput3 { get; set; }
}
