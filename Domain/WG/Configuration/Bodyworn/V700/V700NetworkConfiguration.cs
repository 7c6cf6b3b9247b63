using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.V700;

/// <summary>
/// Adds an Lte element after the body-worn network elements.
/// </summary>
public class V700NetworkConfiguration : BwcCommonNetworkConfiguration
{
    [XmlElement]
    public LteConfiguration Lte { get; set; }
}
