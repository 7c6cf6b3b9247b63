using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    /// <summary>
    /// Type is written as an XML attribute, not as a child element.
    /// </summary>
    public class BackendServer
    {
        /// <summary>
        /// Gets/sets type of backend server. Possible values:"connect:control","connect:inform"
        /// </summary>
        [XmlAttribute("type")]
        public string Type { get; set; } = null!;
    }
}
