using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    /// <summary>
    /// Represents the display settings of the device
    /// </summary>
    public class DisplaySettings
    {
        /// <summary>
        /// Written as an element named after the property.
        /// </summary>
        [XmlElement]
        public OnScreenTextManagement OnScreenTextManagement { get; set; } = null!;
    }
}
