/*
 * Vehicle network settings, including LTE, extended with a Wi-Fi hotspot list and a backend
 * connectivity string.
 */
using System.Xml.Serialization;

namespace Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500E;

public class M500ENetworkConfiguration : VehicleNetworkConfiguration
{
    [XmlElement]
    public VehicleWiFiHotspotsConfiguration WiFiHotspots { get; set; }

    [XmlElement]
    public string BackendConnectivity { get; set; }
}
