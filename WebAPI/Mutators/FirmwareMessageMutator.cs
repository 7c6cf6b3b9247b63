/*
 * Converts firmware domain details to the firmware response model with whatever map the injected
 * AutoMapper mapper holds for that pair of types.
 */
using AutoMapper;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WebAPI.Models.EMAPI.Firmware;

namespace Minotor.Boundary.WebAPI.Mutators
{
    public class FirmwareMessageMutator : BaseMessageMutator, IFirmwareMessageMutator
    {
        public FirmwareMessageMutator(IMapper mapper) : base(mapper)
        {
        }

        public FirmwareResponseModel Convert(FirmwareDetails source) => 
            Mapper.Map<FirmwareResponseModel>(source);
    }
}
