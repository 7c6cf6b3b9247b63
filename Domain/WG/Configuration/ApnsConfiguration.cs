using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    /// <summary>
    /// Represents the APN - Access Point Name - information
    /// </summary>
    public class ApnsConfiguration
    {
        /// <summary>
        /// Written as a single APN element named after the property.
        /// </summary>
        [XmlElement]
        public ApnConfiguration APN { get; set; } = null!;

        /// <summary>
        /// Represents the Access Point Name properties
        /// </summary>
        public class ApnConfiguration
        {
            /// <summary>
            /// A null string is left out of the XML rather than written as an empty element.
            /// </summary>
            [XmlElement]
            public string Type { get; set; } = null!;

            [XmlElement]
            public string AccessPointName { get; set; } = null!;  

            [XmlElement]
            public string AuthenticationType { get; set; } = null!;

            [XmlElement]
            public string Username { get; set; } = null!;

            /// <summary>
            /// The password goes into the XML as plain text.
            /// </summary>
            [XmlElement]
            public string Password { get; set; } = null!;
        }
    }
}
