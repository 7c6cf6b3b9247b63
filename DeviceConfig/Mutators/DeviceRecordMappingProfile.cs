/*
 * Holds AutoMapper profile setup for device records, storing the JSON serializer before Init runs,
 * and two switch converters between DeviceType and AuditDeviceType.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Serialization;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public partial class DeviceRecordMappingProfile : Profile
    {
        private readonly IJsonSerializer _jsonSerializer;

        public DeviceRecordMappingProfile(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;

            Init();
        }

        /// <summary>
        /// The four known models map one to one; every other value, for example DeviceType.v300,
        /// becomes AuditDeviceType.Unknown instead of throwing.
        /// </summary>
        private static AuditDeviceType ConvertDeviceType(DeviceType source)
        {
            return source switch
            {
                DeviceType.m500 => AuditDeviceType.M500,
                DeviceType.m500e => AuditDeviceType.M500E,
                DeviceType.v700 => AuditDeviceType.V700,
                DeviceType.svx => AuditDeviceType.SVX,
                _ => AuditDeviceType.Unknown,
            };
        }

        /// <summary>
        /// Mirrors ConvertDeviceType, so a round trip keeps m500, m500e, v700 and svx but turns any
        /// other type, such as v300, into DeviceType.Unknown.
        /// </summary>
        private static DeviceType ConvertAuditDeviceType(AuditDeviceType source)
        {
            return source switch
            {
                AuditDeviceType.M500 => DeviceType.m500,
                AuditDeviceType.M500E => DeviceType.m500e,
                AuditDeviceType.V700 => DeviceType.v700,
                AuditDeviceType.SVX => DeviceType.svx,
                _ => DeviceType.Unknown,
            };
        }
    }
}
