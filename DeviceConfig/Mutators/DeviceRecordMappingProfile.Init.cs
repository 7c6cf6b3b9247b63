/*
 * Registers AutoMapper conversions from stored device records to the objects that make up a
 * device's configuration. Profile configuration text is deserialised whole with the class's JSON
 * serializer. Vehicle network profile rows are copied field by field, and their camera rows are
 * mapped one at a time through the mapper in the resolution context, so the network map depends on
 * the camera map. Device kinds convert both ways through ConvertDeviceType and
 * ConvertAuditDeviceType.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain.WG;
using System.Collections.Generic;
using System.Linq;

namespace Minotor.Boundary.DeviceConfig.Mutators
{
    public partial class DeviceRecordMappingProfile
    {
        /// <summary>
        /// A profile without configuration text maps to null, which the provider reports as an
        /// unparsable profile.
        /// </summary>
        private void Init()
        {
            // Null and empty text both give null without calling the serializer; any other text is
            // deserialised into a DeviceProfileConfiguration.
            CreateMap<DeviceProfileRecord, DeviceProfileConfiguration>()
                .ConvertUsing((src, _) => string.IsNullOrEmpty(src.Configuration)
                    ? null
                    : _jsonSerializer.Deserialize<DeviceProfileConfiguration>(src.Configuration));

            // The radio type is a plain numeric cast, so stored values must line up with
            // WirelessRadioTypeEnum. A null camera list becomes an empty list rather than null.
            CreateMap<VehicleNetworkProfileRecord, VehicleNetworkProfile>()
                .ConvertUsing((src, _, ctx) => new VehicleNetworkProfile
                {
                    WirelessRadioType = (VehicleNetworkProfile.WirelessRadioTypeEnum)src.WirelessRadioType,
                    WirelessRadioIpAddress = src.WirelessRadioIpAddress,
                    WirelessRadioUsername = src.WirelessRadioUsername,
                    WirelessRadioPassword = src.WirelessRadioPassword,
                    DhcpEnabled = src.LanDhcpEnabled,
                    CustomIpAddress = src.LanIpAddress,
                    CustomGateway = src.LanGateway,
                    CustomNetworkMask = src.LanNetworkMask,
                    IpCameras = (src.IpCameras ?? new List<VehicleNetworkProfileIpCameraRecord>())
                        .Select(x => ctx.Mapper.Map<IpCamera>(x))
                        .ToList()
                });

            // The camera's kind follows the vehicle kind stored on its row: the M500 profile keeps
            // IpCamera entries, the M500E profile M500Ecam entries.
            CreateMap<VehicleNetworkProfileIpCameraRecord, IpCamera>()
                .ConvertUsing((src, _) => new IpCamera
                {
                    OrdinalNumber = src.OrdinalNumber,
                    DeviceType = src.DeviceType switch
                    {
                        AuditDeviceType.M500 => DeviceType.IpCamera,
                        AuditDeviceType.M500E => DeviceType.M500Ecam,
                        _ => DeviceType.Unknown
                    },
                    IpAddress = src.IpAddress,
                    Username = src.Username,
                    Password = src.Password,
                    StreamUri = src.StreamUri,
                    StreamPort = src.StreamPort ?? 0
                });

            // Both directions are registered, so a DeviceType and an AuditDeviceType can each be
            // mapped to the other through the mapper.
            CreateMap<DeviceType, AuditDeviceType>().ConvertUsing((src, _) => ConvertDeviceType(src));
            CreateMap<AuditDeviceType, DeviceType>().ConvertUsing((src, _) => ConvertAuditDeviceType(src));
        }
    }
}
