/*
 * Registers the AutoMapper map from firmware domain details to the firmware response model,
 * renaming Id, Uri and Latest. It builds on the date and time maps of the base profile, whose
 * constructor calls Init.
 */
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WebAPI.Models.EMAPI.Firmware;
using AutoMapper;

namespace Minotor.Boundary.WebAPI.Mutators
{
    public class FirmwareMessageMappingProfile : MessageMappingProfile
    {
        protected override void Init()
        {
            base.Init();

            CreateMap<FirmwareDetails, FirmwareResponseModel>()
                .ConstructUsing((src, _) => new FirmwareResponseModel
                {
                    FirmwareId = src.Id,
                    DeviceType = src.DeviceType,
                    Version = src.Version,
                    FirmwareUri = src.Uri,
                    IsLatest = src.Latest
                });
        }
    }
}
