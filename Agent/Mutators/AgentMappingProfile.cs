/*
 * Translates device data into the models the agent exposes. This covers timestamps, device types,
 * geolocation, camera and microphone state, assignment info, session capabilities and roaming
 * data, all registered as AutoMapper maps. Most maps hand off to private static converters, and
 * the camera and microphone converters reuse the recording and streaming status converters. The
 * device-type map is the only one that uses instance state: a configuration flag copied in the
 * constructor before any map is registered. The profile ends by making AutoMapper keep nulls for
 * the maps it defines.
 */
using System;
using AutoMapper;
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Configuration;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using WgDomain = Minotor.Boundary.Domain.WG;

namespace Minotor.Boundary.Agent.Mutators
{
    public class AgentMappingProfile : Profile
    {
        /// <summary>
        /// T and Z are not custom format specifiers, so they are copied as literal characters. The
        /// value is not converted to UTC first, so whatever clock the DateTime holds is printed
        /// with a trailing Z.
        /// </summary>
        private const string IsoInstantDateFormat = "yyyy-MM-ddTHH:mm:ss.fffffffZ";

        /// <summary>
        /// Read once when the profile is built, so later changes to the configuration object do not
        /// affect this profile.
        /// </summary>
        private readonly bool _mapV300ToV700;

        public AgentMappingProfile(Configuration.Configuration configuration)
        {
            _mapV300ToV700 = configuration.MapV300ToV700;

            CreateMap<DateTime, string>()
                .ConstructUsing(src => src.ToString(IsoInstantDateFormat));

            // The destination is a tuple, and the converter is an instance method because its v300
            // branch depends on _mapV300ToV700.
            CreateMap<WgDomain.DeviceType, (AgentDeviceType deviceType, string hardwareRevision)>()
                .ConvertUsing(src => WatchguardDeviceTypeToAgentInfo(src));

            CreateMap<DeviceGeoLocation, ExternalAgentGeoFixModel>()
                .ForMember(dest => dest.Lat, opts => opts.MapFrom(src => src.Latitude))
                .ForMember(dest => dest.Lng, opts => opts.MapFrom(src => src.Longitude));

            CreateMap<DeviceCamera, ExternalAgentDeviceCameraModel>()
                .ConvertUsing(src => ConvertDeviceCamera(src));
            
            CreateMap<DeviceMicrophone, ExternalAgentDeviceMicrophoneModel>()
                .ConvertUsing(src => ConvertDeviceMicrophone(src));

            CreateMap<DeviceLiveStreamingStatus, DeviceStreamState>()
                .ConvertUsing(src => ConvertDeviceLiveStreamingStatus(src));

            CreateMap<DeviceRecordingStatus, DeviceRecordingState>()
                .ConvertUsing(src => ConvertDeviceRecordingStatus(src));

            CreateMap<VehicleAssignmentInfo, DeviceAssignmentInfo>();
            CreateMap<BwcAssignmentInfo, DeviceAssignmentInfo>();

            CreateMap<SessionCapability, DeviceCapability>()
                .ConvertUsing(src => ConvertCapability(src));

            // Every member taken from roamingProfiles becomes null when roamingProfiles is null,
            // and RoamingMode is still mapped. The long? cast gives both branches of that
            // conditional a common nullable type.
            CreateMap<(DeviceRoamingMode roamingMode, RoamingProfiles roamingProfiles), RoamingInfoModel>()
                .ForMember(dest => dest.RoamingMode, opts => opts.MapFrom(src => src.roamingMode))
                .ForMember(dest => dest.AssignedOperatorId, opts => opts.MapFrom(src => src.roamingProfiles == null ? null : src.roamingProfiles.AssignedOperatorId ))
                .ForMember(dest => dest.DeviceProfileId, opts => opts.MapFrom(src => src.roamingProfiles == null ? null : (long?) src.roamingProfiles.DeviceProfileId))
                .ForMember(dest => dest.WifiProfileId, opts => opts.MapFrom(src => src.roamingProfiles == null ? null : src.roamingProfiles.WifiProfileId))
                .ForMember(dest => dest.DefaultOwnerId, opts => opts.MapFrom(src => src.roamingProfiles == null ? null : src.roamingProfiles.DefaultOwnerId))
                .ForMember(dest => dest.VehicleNetworkProfileId, opts => opts.MapFrom(src => src.roamingProfiles == null ? null : src.roamingProfiles.VehicleNetworkProfileId))
                .ForMember(dest => dest.VehicleConfigChangeTime, opts => opts.MapFrom(src =>
                    src.roamingProfiles == null ? null : src.roamingProfiles.VehicleConfigChangeTime));

            // With these set, a null source collection or value in these maps stays null in the
            // destination instead of becoming an empty collection or default object.
            AllowNullCollections = true;
            AllowNullDestinationValues = true;
        }

        /// <summary>
        /// Expects Recording and LiveStreaming to be non-null, since their Status is read directly.
        /// The fourth argument passes whether streaming is active, while the stream state is
        /// derived only from capability.
        /// </summary>
        private static ExternalAgentDeviceCameraModel ConvertDeviceCamera(DeviceCamera src)
        {
            return new ExternalAgentDeviceCameraModel(
                src.Name,
                ConvertDeviceRecordingStatus(src.Recording.Status),
                ConvertDeviceLiveStreamingStatus(src.LiveStreaming.Status),
                src.LiveStreaming.Status.IsActive
                );
        }

        private static ExternalAgentDeviceMicrophoneModel ConvertDeviceMicrophone(DeviceMicrophone src)
        {
            return new ExternalAgentDeviceMicrophoneModel(
                src.Name,
                src.IsMuted,
                ConvertDeviceRecordingStatus(src.Recording.Status),
                ConvertDeviceLiveStreamingStatus(src.LiveStreaming.Status),
                src.LiveStreaming.Status.IsActive
                );
        }

        /// <summary>
        /// Only capability decides the state, so a capable but idle stream is reported as
        /// available.
        /// </summary>
        private static DeviceStreamState ConvertDeviceLiveStreamingStatus(DeviceLiveStreamingStatus src)
        {
            return src.IsCapable ? DeviceStreamState.available : DeviceStreamState.unavailable;
        }

        /// <summary>
        /// Active recording maps to recording; any other status, including a missing capability,
        /// maps to stopped.
        /// </summary>
        private static DeviceRecordingState ConvertDeviceRecordingStatus(DeviceRecordingStatus src)
        {
            return src.IsActive ? DeviceRecordingState.recording : DeviceRecordingState.stopped;
        }

        /// <summary>
        /// m500WP is reported as an m500 device but keeps its own revision, WG-m500WP. A v300
        /// becomes a v700 with revision WG-v700 only when the flag is set; otherwise it is reported
        /// as unknown, like any unlisted type.
        /// </summary>
        private (AgentDeviceType deviceType, string hardwareRevision) WatchguardDeviceTypeToAgentInfo(DeviceType wgDeviceType)
        {
            switch (wgDeviceType)
            {
                case DeviceType.m500:
                    return (AgentDeviceType.m500, MakeHardwareRevision(wgDeviceType));
                
                case DeviceType.m500WP:
                    return (AgentDeviceType.m500, MakeHardwareRevision(wgDeviceType));
                
                case DeviceType.m500e:
                    return (AgentDeviceType.m500e, MakeHardwareRevision(wgDeviceType));
                
                case DeviceType.v300:
                    return _mapV300ToV700 
                        ? (AgentDeviceType.v700, MakeHardwareRevision(DeviceType.v700))
                        : (AgentDeviceType.unknown, "unknown");
                
                case DeviceType.v700:
                    return (AgentDeviceType.v700, MakeHardwareRevision(wgDeviceType));
                
                case DeviceType.svx:
                    return (AgentDeviceType.svx, MakeHardwareRevision(wgDeviceType));
                
                default:
                    return (AgentDeviceType.unknown, "unknown");
            }
        }

        /// <summary>
        /// Uses the enum member name, so DeviceType.m500e gives WG-m500e.
        /// </summary>
        private static string MakeHardwareRevision(DeviceType type)
        {
            return $"WG-{type}";
        }

        /// <summary>
        /// Each capability maps to a single agent capability, and the combined DSTU display plus
        /// V300 camera flag becomes LivestreamV2. Any value not listed, including future enum
        /// members, becomes Unknown.
        /// </summary>
        private static DeviceCapability ConvertCapability(SessionCapability source)
        {
            switch (source)
            {
                case SessionCapability.SupportsAllOfDstuDisplayAndV300CameraUrls:
                    return DeviceCapability.LivestreamV2;
                case SessionCapability.SupportsV300CameraUrls:
                    return DeviceCapability.LivestreamV1Camera;
                case SessionCapability.SupportsV300MicrophoneUrls:
                    return DeviceCapability.LivestreamV1Microphone;
                case SessionCapability.SupportsDstuDisplayUrls:
                    return DeviceCapability.LivestreamV1Display;
                case SessionCapability.SupportsRecordControlViaTargetChange:
                    return DeviceCapability.RecordControlViaTarget;
                default:
                    return DeviceCapability.Unknown;
            }
        }
    }
}
