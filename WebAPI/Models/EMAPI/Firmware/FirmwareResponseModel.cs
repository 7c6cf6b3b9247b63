/*
 * Firmware entry with the same fields as DeviceFirmwareResponseModel plus the DeviceType it
 * belongs to.
 */
using Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.WebAPI.Models.EMAPI.Firmware;

public class FirmwareResponseModel
{
    public Guid FirmwareId { get; set; }

    public DeviceType DeviceType { get; set; }

    public string Version { get; set; }

    public string FirmwareUri { get; set; }

    public bool IsLatest { get; set; }
}
