/*
 * Holds the AutoStopRecording flag as an attribute and Value as the element's own text content.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration
{
    public class PendingShutdown
    {
        [XmlAttribute("AutoStopRecording")]
        public bool AutoStopRecording { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
