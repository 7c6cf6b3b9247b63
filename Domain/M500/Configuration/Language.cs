/*
 * Language value as element text, with style and featureToggle as attributes on the same element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class Language
{
    [XmlAttribute("style")]
    public string Style { get; set; }

    [XmlAttribute("featureToggle")]
    public bool FeatureToggle { get; set; }

    [XmlText]
    public string Value { get; set; }
}
