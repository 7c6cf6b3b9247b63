/*
 * Kinds of Bluetooth device a body-worn preference can name, starting with Unknown.
 */
namespace Minotor.Boundary.Domain.WG
{
    public enum BwcPrefsBtDeviceType
    {
        Unknown,
        Headset,
        Phone,
        Sensor
    }
}
