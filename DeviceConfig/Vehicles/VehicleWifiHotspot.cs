/*
 * One Wi-Fi network's name, password and hidden flag.
 */
namespace Minotor.Boundary.DeviceConfig.Vehicles;

public class VehicleWifiHotspot
{
    public string SSID { get; set; }

    public string Password { get; set; }

    public bool Hidden { get; set; }
}
