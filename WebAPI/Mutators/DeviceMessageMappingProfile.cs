/*
 * Builds AutoMapper maps between the Web API device request and response models and the domain
 * device types. The registration map constructs a Device whose configuration id comes from the
 * serial number. It can also decode a base64 assignment blob through ParseAssignmentInfo, which
 * reads each optional GUID in turn with ParseUuid, carrying a running offset, and passes the
 * results to the injected builder. Any decoding failure is logged and the device is returned
 * without assignment info. The camera and microphone maps call ctx.Mapper for their nested
 * recording and live-streaming values, so they depend on the maps added later in the same Init.
 */
using AutoMapper;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.Utils;
using Minotor.Boundary.WebAPI.Models.EMAPI.Device;
using Microsoft.Extensions.Logging;
using System;

namespace Minotor.Boundary.WebAPI.Mutators
{
    public class DeviceMessageMappingProfile : MessageMappingProfile
    {
        /// <summary>
        /// Only ParseAssignmentInfo uses this builder, to turn the decoded fields into the domain
        /// assignment object.
        /// </summary>
        private readonly IAssignmentInfoBuilder _assignmentInfoBuilder;
        private readonly ILogger<DeviceMessageMappingProfile> _logger;

        public DeviceMessageMappingProfile(IAssignmentInfoBuilder assignmentInfoBuilder, ILogger<DeviceMessageMappingProfile> logger)
        {
            _assignmentInfoBuilder = assignmentInfoBuilder;
            _logger = logger;
        }

        protected override void Init()
        {
            // The base profile's maps are registered before this profile's own maps.
            base.Init();

            // Both members are set inside ConstructUsing, so they are ignored here to keep
            // AutoMapper's member mapping from overwriting them after construction.
            CreateMap<RegisterDeviceRequestModel, Device>()
                .ForMember(
                    dest => dest.DeviceConfigurationId,
                    opts => opts.Ignore())
                .ForMember(
                    dest => dest.AssignmentInfo,
                    opts => opts.Ignore())
                .ConstructUsing((src, ctx) =>
                {
                    var serialNumber = src.SerialNumber;

                    var device = new Device(serialNumber)
                    {
                        DeviceConfigurationId = serialNumber.ToGuid()
                    };

                    // When no assignment blob is sent, AssignmentInfo is left unset and
                    // registration goes ahead.
                    if (src.AssignmentInfo != null)
                    {
                        try
                        {
                            device.AssignmentInfo = ParseAssignmentInfo(ctx.Mapper.Map<AuditDeviceType>(src.DeviceType), src.AssignmentInfo);
                        }
                        catch (Exception e)
                        {
                            // Any failure lands here and is swallowed, whether from bad base64, a
                            // wrong marker, a too-short buffer or a missing required GUID. Only
                            // the message text is logged and the device is still returned.
                            _logger.LogError("Failed to parse AssignmentInfo: " + e.Message);
                        }
                    }

                    return device;
                });

            // DeviceId is sent as a string, and SystemTime is converted to UTC. A registration
            // time of Unspecified kind is treated as local time by ToUniversalTime.
            CreateMap<DeviceRegistration, RegisterDeviceResponseModel>()
                .ForMember(
                    dest => dest.DeviceId,
                    opts => opts.MapFrom(src => src.DeviceId.ToString()))
                .ForMember(
                    dest => dest.SystemTime,
                    opts => opts.MapFrom(src => src.RegistrationTime.ToUniversalTime()));

            CreateMap<UpdateDeviceStatusRequestModel, DeviceStatus>();

            CreateMap<FirmwareDetails, DeviceFirmwareResponseModel>()
                .ConstructUsing(src => new DeviceFirmwareResponseModel
                {
                    FirmwareId = src.Id,
                    Version = src.Version,
                    FirmwareUri = src.Uri,
                    IsLatest = src.Latest
                });

            CreateMap<DeviceStatisticsModel, DeviceStatistics>();

            CreateMap<GeoLocationModel, DeviceGeoLocation>()
                .ConstructUsing(src => new DeviceGeoLocation(src.Latitude, src.Longitude, src.SourceTime));

            CreateMap<DevicePresenceModel, DevicePresence>();

            CreateMap<DevicePresenceOfficerModel, DevicePresenceOfficer>();

            // The nested Recording and LiveStreaming values go through the maps defined below
            // rather than being copied by reference.
            CreateMap<CameraModel, DeviceCamera>()
                .ConstructUsing((src, ctx) => new DeviceCamera(
                    src.Name,
                    src.IsOn,
                    ctx.Mapper.Map<DeviceRecording>(src.Recording),
                    ctx.Mapper.Map<DeviceLiveStreaming>(src.LiveStreaming)));

            CreateMap<MicrophoneModel, DeviceMicrophone>()
                .ConstructUsing((src, ctx) => new DeviceMicrophone(
                    src.Name,
                    src.IsOn,
                    src.IsMuted,
                    ctx.Mapper.Map<DeviceRecording>(src.Recording),
                    ctx.Mapper.Map<DeviceLiveStreaming>(src.LiveStreaming)));

            CreateMap<RecordingModel, DeviceRecording>()
                .ConstructUsing((src, ctx) => new DeviceRecording(ctx.Mapper.Map<DeviceRecordingStatus>(src.Status)));

            // Reason is not a constructor argument, so it is set in the initializer after
            // construction; ErrorReason in the live-streaming status map works the same way.
            CreateMap<RecordingStatusModel, DeviceRecordingStatus>()
                .ConstructUsing((src, _) => new DeviceRecordingStatus(src.IsActive, src.Time)
                {
                    Reason = src.Reason
                });

            CreateMap<LiveStreamingModel, DeviceLiveStreaming>()
                .ConstructUsing((src, ctx) => new DeviceLiveStreaming(ctx.Mapper.Map<DeviceLiveStreamingStatus>(src.Status)));

            CreateMap<LiveStreamingStatusModel, DeviceLiveStreamingStatus>()
                .ConstructUsing((src, _) => new DeviceLiveStreamingStatus(src.IsCapable, src.IsActive, src.Time)
                {
                    ErrorReason = src.ErrorReason
                });
        }

        /// <summary>
        /// Reads the packed layout: byte 0 is a marker, bytes 1–2 the state, bytes 3–4 the entity
        /// flags, then one 16-byte GUID per set flag in a fixed order (basestation, default owner, assigned operator,
        /// device profile, vehicle network profile, Wi-Fi profile), then 8 bytes of DateTime ticks. With only the
        /// basestation and profile flags set, GUIDs fill offsets 5–20 and 21–36 and the ticks start
        /// at 37, so 45 bytes in total.
        /// </summary>
        private AssignmentInfoBase ParseAssignmentInfo(AuditDeviceType deviceType, string value)
        {
            // Invalid base64 throws a FormatException here, which the registration map catches.
            var converted = Convert.FromBase64String(value);
            var savedAssignmentInfo = new ReadOnlySpan<byte>(converted);

            // The first byte must equal 42. An empty array throws IndexOutOfRangeException on this
            // index instead, which is also caught by the caller.
            if (converted[0] != 42)
                throw new DataIntegrityException("Invalid marker in AssignmentInfo.");

            // BitConverter reads with the machine's byte order. Enum.ToObject does not check that
            // the value is a defined member, so unknown state or flag values pass through
            // unchanged.
            var state = (DeviceAssignmentState)Enum.ToObject(typeof(DeviceAssignmentState), BitConverter.ToInt16(savedAssignmentInfo.Slice(1, 2)));
            var entityFlags = (AssignmentEntityFlags)Enum.ToObject(typeof(AssignmentEntityFlags), BitConverter.ToInt16(savedAssignmentInfo.Slice(3, 2)));
            // Optional GUIDs start right after the 5-byte header made up of the marker, the state
            // and the flags.
            var offset = 5;
            // The second tuple element is the offset just past the field, not a count, which is
            // why it replaces offset directly.
            var (basestationUuid, bytesRead) = ParseUuid(entityFlags, AssignmentEntityFlags.Basestation, savedAssignmentInfo, offset);
            offset = bytesRead;

            // A basestation GUID must be present, but it is only checked here and is not passed to
            // the builder.
            if (!basestationUuid.HasValue)
                throw new DataIntegrityException("Basestation UUID is missing from AssignmentInfo.");

            var (defaultOwnerUuid, defaultOwnerBytesRead) = ParseUuid(entityFlags, AssignmentEntityFlags.DefaultOwner, savedAssignmentInfo, offset);
            offset = defaultOwnerBytesRead;
            var (assignedOperatorUuid, assignedOperatorBytesRead) = ParseUuid(entityFlags, AssignmentEntityFlags.AssignedOperator, savedAssignmentInfo, offset);
            offset = assignedOperatorBytesRead;
            var (deviceProfileUuid, devProfileBytesRead) = ParseUuid(entityFlags, AssignmentEntityFlags.DeviceProfile, savedAssignmentInfo, offset);
            offset = devProfileBytesRead;

            // The device profile must be both flagged and non-empty, since an all-zero GUID is
            // rejected as well.
            if (!deviceProfileUuid.HasValue || deviceProfileUuid.Equals(Guid.Empty))
                throw new DataIntegrityException("Device Profile UUID is missing from AssignmentInfo.");

            var (vehicleNetworkProfileUuid, vehicleNetworkProfileBytesRead) = ParseUuid(entityFlags, AssignmentEntityFlags.VehicleNetworkProfile, savedAssignmentInfo, offset);
            offset = vehicleNetworkProfileBytesRead;
            var (wifiProfileUuid, wifiProfileBytesRead) = ParseUuid(entityFlags, AssignmentEntityFlags.WifiProfile, savedAssignmentInfo, offset);
            offset = wifiProfileBytesRead;
            // Zero ticks give DateTime.MinValue, which remains the value whenever the trailing
            // ticks cannot be read.
            var vehicleAssociationChangedTime = new DateTime(0);

            try
            {
                // If fewer than 8 bytes remain, Slice throws and the default time is kept. For
                // example, a 37-byte blob with only the basestation and profile flags set falls
                // back to the default.
                vehicleAssociationChangedTime = new DateTime(BitConverter.ToInt64(savedAssignmentInfo.Slice(offset, 8).ToArray()));
            }
            catch (Exception ex)
            {
                _logger.LogDebug("Using default date for vehicleAssociationChangedTime due to parsing failure: " + ex.Message);
            }

            // Using .Value is safe here because the null case was rejected above.
            return _assignmentInfoBuilder.Build(deviceType, state, deviceProfileUuid.Value, vehicleAssociationChangedTime, defaultOwnerUuid, assignedOperatorUuid, vehicleNetworkProfileUuid, wifiProfileUuid);
        }

        /// <summary>
        /// For an unset flag this returns null with the offset unchanged. For a set flag it reads
        /// 16 bytes at the offset and returns the offset advanced by 16, so offset 5 becomes 21.
        /// </summary>
        private static (Guid? uuid, int bytesRead) ParseUuid(AssignmentEntityFlags entityFlags, AssignmentEntityFlags entityFlag, ReadOnlySpan<byte> converted, int offset)
        {
            Guid? uuid = null;

            if (entityFlags.HasFlag(entityFlag))
            {
                // Slice throws ArgumentOutOfRangeException if fewer than 16 bytes remain, and the
                // exception propagates to the registration map's catch.
                uuid = new Guid(converted.Slice(offset, 16));
                offset += 16;
            }

            return (uuid, offset);
        }
    }
}
