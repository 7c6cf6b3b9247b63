using System.Xml.Serialization;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500E;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles;

/// <summary>
/// Base functionality for vehicle device configuration.
/// </summary>
/// <remarks>
/// Modeled after the email with subject "Adding new SyriRio device schema", dated: 23 December 2022.
/// </remarks>
///<seealso cref="Minotor.Boundary.Domain.WG.Configuration.WGDeviceConfiguration"/>
///<seealso cref="Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500.M500Configuration"/>
///<seealso cref="M500EConfiguration"/>
public abstract class VehicleConfigurationBase : WGDeviceConfiguration
{
    /// <summary>
    /// A collection of officers associated with the device.
    /// </summary>
    [XmlArray("OfficerList")]
    [XmlArrayItem("Officer")]
    public Officer[] OfficerList { get; set; }

    /// <summary>
    /// The vehicle ID information from the device, stored within its own containing element.
    /// </summary>
    [XmlElement]
    public VehicleInfo VehicleInfo { get; set; }

    /// <summary>
    /// The login/logout, USB and AI elements are shared by every vehicle model that derives from
    /// this base.
    /// </summary>
    [XmlElement]
    public LoginLogoutProperties LoginLogoutProperties { get; set; }

    /// <summary>
    /// The element name is USBProperties in upper case, so existing files depend on this exact
    /// string.
    /// </summary>
    [XmlElement("USBProperties")]
    public UsbProperties UsbProperties { get; set; }
    
    [XmlElement]
    public ArtificialIntelligence ArtificialIntelligence { get; set; }

}
