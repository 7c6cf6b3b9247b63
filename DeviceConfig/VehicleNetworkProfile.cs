/*
 * Vehicle network setup covering wireless radio access, fixed or DHCP addressing and attached IP
 * cameras; only the camera list can be replaced after construction.
 */
using System.Collections.Generic;

namespace Minotor.Boundary.DeviceConfig;

public class VehicleNetworkProfile
{
    public WirelessRadioTypeEnum WirelessRadioType { get; init; }
    public string WirelessRadioIpAddress { get; init; }
    public string WirelessRadioUsername { get; init; }
    public string WirelessRadioPassword { get; init; }
    public bool DhcpEnabled { get; init; }
    public string CustomIpAddress { get; init; }
    public string CustomGateway { get; init; }
    public string CustomNetworkMask { get; init; }
    public IList<IpCamera> IpCameras { get; set; }

    /// <summary>
    /// Backed by short with explicit values 0 to 3, so stored numbers do not depend on member
    /// order.
    /// </summary>
    public enum WirelessRadioTypeEnum : short
    {
        Wired = 0,
        Ubiquiti = 1,
        Generic = 2,
        Mikrotik = 3,
    }
}
