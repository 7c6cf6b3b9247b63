/*
 * Describes where a device sits: room, station, slot and a free-text type that ParsedType maps
 * onto DeviceLocationType.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class DeviceLocation
    {
        public string? Room { get; set; }
        public string? Station { get; set; }
        public int Slot { get; set; }
        public string? Type { get; set; }

        public DeviceLocationType ParsedType
        {
            get
            {
                // The match is exact and case-sensitive: "G2 USB Base" gives UsbBase, while "g2
                // usb base" or a null Type gives Unknown.
                return Type switch
                {
                    "G2 Transfer Station" => DeviceLocationType.TransferStation,
                    "G2 USB Base" => DeviceLocationType.UsbBase,

                    _ => DeviceLocationType.Unknown
                };
            }
        }
    }
}
