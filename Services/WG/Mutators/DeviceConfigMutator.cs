/*
 * Picks the device configuration type from whichever device section of the source profile is set,
 * and maps the source to it with AutoMapper, passing the password version along to the mapping.
 */
using AutoMapper;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG.Configuration;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500E;
using Minotor.Boundary.Domain.WG.Configuration.Bodyworn.V700;
using Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;
using System;

namespace Minotor.Boundary.Services.WG.Mutators
{
    public class DeviceConfigMutator : IDeviceConfigMutator
    {
        private readonly IMapper _mapper;

        public DeviceConfigMutator(IMapper mapper)
        {
            _mapper = mapper;
        }

        public WGDeviceConfiguration Convert(DeviceConfig.DeviceConfig source, PasswordVersion passwordVersion)
        {
            // The password version goes into the mapping options' Items under the key
            // "PasswordVersion", so mapping code can read it while converting; the key text must
            // match what that code looks up.
            Action<IMappingOperationOptions> mapActions = opts =>
                opts.Items["PasswordVersion"] = passwordVersion;
            
            // Checks run in this fixed order, so the first set section wins: a source with both
            // M500 and V700 set yields an M500Configuration.
            if (source.DeviceProfile.Configuration.M500 != null)
            {
                return _mapper.Map<M500Configuration>(source, mapActions);
            }
            if (source.DeviceProfile.Configuration.M500E != null)
            {
                return _mapper.Map<M500EConfiguration>(source, mapActions);
            }
            if (source.DeviceProfile.Configuration.V700 != null)
            {
                return _mapper.Map<V700Configuration>(source, mapActions);
            }
            if (source.DeviceProfile.Configuration.SVX != null)
            {
                return _mapper.Map<SvxConfiguration>(source, mapActions);
            }

            // Reached only when none of the four device sections is set.
            throw new InvalidOperationException("Unknown device type");
        }
    }
}
