/*
 * Firmware image metadata: the id and device type are fixed, while version, download URI and
 * latest flag stay mutable.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Domain.M500;

public class FirmwareDetails
{
    public FirmwareDetails(Guid id, DeviceType deviceType)
    {
        Id          = id;
        DeviceType  = deviceType;
    }

    /// <summary>
    /// Sets the device type to DeviceType.Unknown.
    /// </summary>
    public FirmwareDetails(Guid id)
        : this(id, DeviceType.Unknown)
    {
    }

    public FirmwareDetails(Guid id, DeviceType type, string imageVersion):this(id, type)
    {
        Version = imageVersion;
    }

    /// <summary>
    /// Builds an https download URI from the arguments as given. With port 8443 the authority
    /// becomes host:8443, and with a null port it is the bare host. firmwareId is a separate
    /// argument and is not read from Id.
    /// </summary>
    public void UpdateUri(string host, int? port, string firmwareId) =>
        Uri = $"https://{host}{(port is null ? "" : $":{port}")}/api/firmware/{firmwareId}/download";

    public Guid Id {get; }
    public DeviceType DeviceType { get; }
    public string Version {get;set;}
    public string Uri {get;set;}
    public bool Latest {get;set;}
}
