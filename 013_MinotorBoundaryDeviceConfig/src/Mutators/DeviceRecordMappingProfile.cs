using AutoMapper;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain.LPR;
using Minotor.Boundary.Domain.Radar2;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Serialization;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public partial class DeviceRecordMappingProfile : Profile
    {
        private readonly IJsonSerializer _jsonSerializer;

        /// <summary>
        /// The serializer must be set before Init, which builds the maps that use it.
        /// </summary>
        public DeviceRecordMappingProfile(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;

            Init();
        }

        /// <summary>
        /// Maps a device type to its audit type; types with no audit match become Unknown.
        /// </summary>
        private static AuditDeviceType ConvertDeviceType(DeviceType source)
        {
            return source switch
            {
                DeviceType.DevSyririo => AuditDeviceType.SyririoDevice,
                DeviceType.DevSyririoReceiver => AuditDeviceType.SyririoReceiver,
                DeviceType.EveVuDevice => AuditDeviceType.EveVuDevice,
                DeviceType.EveVuReceiver => AuditDeviceType.EveVuReceiver,
                _ => AuditDeviceType.Unknown,
            };
        }

        /// <summary>
        /// Reverse of ConvertDeviceType; both mappings must change together so values round-trip.
        /// </summary>
        private static DeviceType ConvertAuditDeviceType(AuditDeviceType source)
        {
            return source switch
            {
                AuditDeviceType.SyririoDevice => DeviceType.DevSyririo,
                AuditDeviceType.SyririoReceiver => DeviceType.DevSyririoReceiver,
                AuditDeviceType.EveVuDevice => DeviceType.EveVuDevice,
                AuditDeviceType.EveVuReceiver => DeviceType.EveVuReceiver,
                _ => DeviceType.Unknown,
            };
        }
    }
}
