using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.V700;

/// <summary>
/// Adds the sensors flag to the shared per-officer network flags.
/// </summary>
public class V700OfficerNetwork : OfficerNetwork
{
    [XmlElement]
    public bool SensorsEnabled { get; set; }
}
