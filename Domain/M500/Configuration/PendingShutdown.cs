/*
 * Shutdown value as element text, with an AutoStopRecording boolean attribute on the same element.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

public class PendingShutdown
{
    [XmlAttribute("AutoStopRecording")]
    public bool AutoStopRecording { get; set; }

    [XmlText]
    public string Value { get; set; }
}
