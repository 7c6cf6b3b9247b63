/*
 * Name and password for a Wi-Fi hotspot, both freely settable.
 */
namespace Minotor.Boundary.DeviceConfig;

public class WifiHotspot
{
    public string SSID { get; set; }
    public string Password { get; set; }
}
