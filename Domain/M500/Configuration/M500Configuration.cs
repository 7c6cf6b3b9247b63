/*
 * Root of the device configuration XML. It holds identity fields such as name, configuration and
 * agency Guids, revision and source. After those come one child element per settings section, from
 * system and device info through network, LVS, permissions and AI.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.M500.Configuration;

/// <summary>
/// Child elements inherit this namespace, so a document whose root uses another namespace fails to
/// deserialize.
/// </summary>
[XmlRoot("SystemConfig", Namespace = "http://www.pritatrosolutions.com", IsNullable = false)]
public class M500Configuration
{
    [XmlElement]
    public string ConfigName { get; set; }

    /// <summary>
    /// Guid elements throw during deserialization if their text is not a valid Guid.
    /// </summary>
    [XmlElement]
    public Guid DeviceConfigurationId { get; set; }

    [XmlElement]
    public Guid AgencyId { get; set; }

    [XmlElement]
    public string ContentsRevision { get; set; }

    [XmlElement]
    public string ConfigSource { get; set; }

    [XmlElement]
    public SystemInfo SystemInfo { get; set; }

    [XmlElement]
    public DeviceInfo DeviceInfo { get; set; }

    [XmlElement]
    public VehicleInfo VehicleInfo { get; set; }

    [XmlElement]
    public DepartmentInfo DepartmentInfo { get; set; }

    [XmlElement]
    public OfficerList OfficerList { get; set; }

    [XmlElement]
    public RecordingProperties RecordingProperties { get; set; }

    [XmlElement]
    public NetworkConfiguration NetworkConfiguration { get; set; }

    [XmlElement]
    public LvsConfiguration LvsConfiguration { get; set; }

    [XmlElement]
    public Permissions Permissions { get; set; }

    /// <summary>
    /// The nullable annotation only marks intent: like the other null reference sections, this one
    /// is left out when null.
    /// </summary>
    [XmlElement]
    public ArtificialIntelligence? ArtificialIntelligence { get; set; }
}
