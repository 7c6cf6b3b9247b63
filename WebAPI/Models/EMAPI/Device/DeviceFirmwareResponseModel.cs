/*
 * Firmware entry for a device, with a flag marking whether it is the latest.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class DeviceFirmwareResponseModel
{
    public Guid FirmwareId { get; set; }

    public string? Version { get; set; }

    public string? FirmwareUri { get; set; }

    public bool IsLatest { get; set; }
}
