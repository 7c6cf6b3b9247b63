/*
 * Converts device-related data records to domain models through the injected AutoMapper mapper. It
 * also derives a configuration Guid from a device's serial number, or from its LongId when no
 * usable serial exists.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain.WG;
using System;
using Minotor.Boundary.Utils;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public class DeviceRecordMutator : IDeviceRecordMutator
    {
        private readonly IMapper _mapper;

        public DeviceRecordMutator(
            IMapper mapper)
        {
            _mapper = mapper;
        }
        
        public DeviceProfileConfiguration Convert(DeviceProfileRecord source)
        {
            return _mapper.Map<DeviceProfileConfiguration>(source);
        }

        public VehicleNetworkProfile Convert(VehicleNetworkProfileRecord source)
        {
            return _mapper.Map<VehicleNetworkProfile>(source);
        }
        /// <summary>
        /// A null, empty or whitespace-only serial such as "  " falls through to LongId; otherwise
        /// the serial alone decides the Guid.
        /// </summary>
        public Guid ConvertToConfigurationId(DeviceRecord source)
        {
            if (!string.IsNullOrWhiteSpace(source.SerialNumber))
            {
                return StringUtils.ToGuid(source.SerialNumber);
            }

            return StringUtils.ToGuid(source.LongId);
        }
    }
}
