/*
 * Device record keyed by serial number, with agency, type, configuration and firmware metadata.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Domain.M500;

public class Device
{
    public Device(string serialNumber)
    {
        this.SerialNumber = serialNumber;
    }

    /// <summary>
    /// Lets subclasses construct without a serial; "n/a" keeps SerialNumber non-null.
    /// </summary>
    protected Device()
    {
        this.SerialNumber = "n/a";
    }

    /// <summary>
    /// The protected setter means only this class and its subclasses can change the serial.
    /// </summary>
    public string SerialNumber { get; protected set; }

    public Guid AgencyId { get; set; }

    public string? ConfigVersion { get; set; }

    public string? FriendlyName { get; set; }

    public DeviceType DeviceType { get; set; }

    public string? DeviceConfigurationId { get; set; }

    public string? FirmwareVersion { get; set; }
}
