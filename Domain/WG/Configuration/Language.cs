using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    /// <summary>
    /// Represents the device's language and language options like which language style
    /// to use.
    /// </summary>
    public class Language
    {
        /// <summary>
        /// Gets/sets the style of language for the system: es, us, uk etc.  The base ones are us
        /// and es, but the system falls back to generic es or us.  for example, if uk us used but 
        /// the ui doesn't have uk then it will use us, then if no us it will use the base us.
        /// </summary>
        [XmlAttribute("style")]
        public string Style { get; set; } = null!;

        /// <summary>
        /// Gets/sets the feature toggle denoting if multiple languages is enabled for the unit.
        /// </summary>
        [XmlAttribute("featureToggle")]
        public bool FeatureToggle { get; set; } = false;

        /// <summary>
        /// Gets/sets the language of the unit: en-US, en-UK, es-ES, es-MX etc.
        /// </summary>
        [XmlText]
        public string Value { get; set; } = null!;
    }
}
