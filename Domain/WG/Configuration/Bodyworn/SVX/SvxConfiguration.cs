/*
 * The SystemConfig document for SVX cameras. It adds SVX network, system info, recording and
 * officer elements after the shared configuration members, and XmlSerializer writes them in
 * declaration order.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;

/// <summary>
/// Device configuration for SVX body-worn cameras.
/// </summary>
[XmlRoot("SystemConfig", IsNullable = false)]
public class SvxConfiguration : WGDeviceConfiguration
{
    [XmlElement]
    public BwcCommonNetworkConfiguration NetworkConfiguration { get; set; }

    [XmlElement]
    public SvxSystemInfo SystemInfo { get; set; }

    [XmlElement]
    public SvxRecordingProperties RecordingProperties { get; set; }

    /// <summary>
    /// Each officer is written as an Officer item inside OfficerList; a null array leaves the list
    /// out.
    /// </summary>
    [XmlArray("OfficerList")]
    [XmlArrayItem("Officer")]
    public Officer[] OfficerList { get; set; }
}
