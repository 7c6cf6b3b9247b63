/*
 * Contract with two conversions: image records to firmware details, and device types to image
 * types.
 */
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.Services.WG.Mutators
{
    public interface IFirmwareMutator
    {
        FirmwareDetails Convert(DeviceImageRecord source);
        DeviceImageType Convert(DeviceType source);
    }
}
