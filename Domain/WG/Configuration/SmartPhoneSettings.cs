/*
 * Smart control settings whose SecurityEnabled element is left out for vehicle configurations.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration;

public class SmartPhoneSettings
{

    /// <summary>
    /// Never read from XML; it is set with init at construction, so a deserialized object keeps
    /// false and writes SecurityEnabled.
    /// </summary>
    [XmlIgnore]
    public bool IsVehicle { get; init; }

    [XmlElement]
    public bool SecurityEnabled { get; set; }

    /// <summary>
    /// XmlSerializer calls this; with IsVehicle true it returns false and the SecurityEnabled
    /// element is skipped.
    /// </summary>
    public bool ShouldSerializeSecurityEnabled()
    {
        return !IsVehicle;
    }

    [XmlElement]
    public string SCAdminPassword { get; set; }

    [XmlElement]
    public bool MobileSecurityEnabled { get; set; }

    [XmlElement]
    public string SCMobileAdminPassword { get; set; }

    [XmlElement]
    public string SCUserPassword { get; set; }
}
