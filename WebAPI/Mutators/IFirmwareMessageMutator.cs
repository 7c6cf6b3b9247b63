/*
 * Maps domain firmware details to the firmware API response model.
 */
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WebAPI.Models.EMAPI.Firmware;

namespace Minotor.Boundary.WebAPI.Mutators
{
    public interface IFirmwareMessageMutator
    {
        FirmwareResponseModel Convert(FirmwareDetails source);
    }
}
