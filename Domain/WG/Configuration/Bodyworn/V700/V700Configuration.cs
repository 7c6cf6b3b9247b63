/*
 * The SystemConfig document for V700 cameras. It adds V700 network, system info, recording and
 * officer elements after the shared configuration members, in declaration order.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.V700;

/// <summary>
/// Device configuration for V700 body-worn cameras.
/// </summary>
[XmlRoot("SystemConfig", IsNullable = false)]
public class V700Configuration : WGDeviceConfiguration
{
    [XmlElement]
    public V700NetworkConfiguration NetworkConfiguration { get; set; }

    [XmlElement]
    public V700SystemInfo SystemInfo { get; set; }

    [XmlElement]
    public V700RecordingProperties RecordingProperties { get; set; }

    /// <summary>
    /// Items are still named Officer, but each one is a V700Officer carrying its own network
    /// element.
    /// </summary>
    [XmlArray("OfficerList")]
    [XmlArrayItem("Officer")]
    public V700Officer[] OfficerList { get; set; }
}
