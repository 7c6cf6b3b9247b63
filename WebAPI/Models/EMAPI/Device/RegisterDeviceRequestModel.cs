/*
 * Device registration exchange: the request needs a serial number and a configuration id while its
 * other fields may be null, and the response returns a device id and the system time, both as
 * strings.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class RegisterDeviceRequestModel
{
    public string? ConfigVersion { get; set; }

    public string SerialNumber { get; set; } = null!;

    public string? FriendlyName { get; set; }

    public DeviceType DeviceType { get; set; }

    public string? FirmwareVersion { get; set; }

    public string DeviceConfigurationId { get; set; } = null!;

    public string? AssignmentInfo { get; set; }
}

public class RegisterDeviceResponseModel
{
    public string DeviceId { get; set; } = null!;

    public string SystemTime { get; set; } = null!;
}
