/*
 * Builds the M500 vehicle configuration model from a DeviceConfig as a set of AutoMapper maps. The
 * top-level DeviceConfig map assembles the model in a fixed order and calls nested maps registered
 * here for recording, audio, video and USB properties, plus shared helpers and extension methods.
 * The vehicle network profile travels from the top-level map to the VideoSettings map through
 * ResolutionContext.Items, because the VideoSettings source has no link to the network settings.
 * Peer-assisted recording output follows one of two shapes, chosen by a flag read from
 * configuration when the profile is constructed.
 */
using AutoMapper;
using Minotor.Boundary.Configuration;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.DeviceConfig.Vehicles;
using Minotor.Boundary.DeviceConfig.Vehicles.M500;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG.Configuration.Recording;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Services.WG.Mutators.Extensions;
using Minotor.Boundary.Services.WG.Mutators.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using M500RecordingProperties=Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500.M500RecordingProperties;
using M500Configuration=Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500.M500Configuration;
using M500SystemInfo=Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500.M500SystemInfo;
using M500AutoStartStopTriggerSettings=Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500.M500AutoStartStopTriggerSettings;
using IpCameraNetworkProfile=Minotor.Boundary.DeviceConfig.IpCamera;
using IpCameraDomain=Minotor.Boundary.Domain.WG.Configuration.Recording.RecordingProperties.IpCamera;
using BackendServerAuthenticationDomain=Minotor.Boundary.Domain.WG.Configuration.BackendServerAuthentication;
using Minotor.Boundary.Utils;

namespace Minotor.Boundary.Services.WG.Mutators
{
    public class M500ConfigMappingProfile : Profile
    {
        /// <summary>
        /// The DeviceConfig map puts the vehicle network profile into ResolutionContext.Items under
        /// this key, and the VideoSettings map reads it back, so concurrent maps never share it.
        /// </summary>
        private const string VehicleNetworkProfileContextKey = "M500VehicleNetworkProfile";

        private readonly IJsonSerializer _jsonSerializer;
        /// <summary>
        /// Read once in the constructor, so every map made by this profile instance uses the same
        /// PAR branch. When true, a V1 GroupId is written; otherwise the V2 fields are written.
        /// </summary>
        private readonly bool _isM500PeerAssistedRecordingV1Selected;
        private readonly GeneralSettings _generalSettings;

        public M500ConfigMappingProfile(IJsonSerializer jsonSerializer, Configuration.Configuration configuration, GeneralSettings generalSettings)
        {
            _jsonSerializer = jsonSerializer;
            // Null source collections stay null instead of becoming empty, and destination members
            // may be left null.
            AllowNullCollections = true;
            AllowNullDestinationValues = true;
            _isM500PeerAssistedRecordingV1Selected = configuration.IsM500PeerAssistedRecordingV1Selected;
            _generalSettings = generalSettings;
            // AutoMapper profiles must register their maps before the mapper configuration is
            // built, so all CreateMap calls run here.
            Init();
        }

        private void Init()
        {
            CreateMap<DeviceConfig.DeviceConfig, M500Configuration>()
                .ConstructUsing((src, ctx) =>
                {
                    // DeviceProfile.Configuration.M500 is dereferenced without checks, so a
                    // DeviceConfig without an M500 profile makes this map throw.
                    var deviceProfile = src.DeviceProfile.Configuration.M500;
                    // The VideoSettings map reads this for its IP cameras. If the network
                    // settings are not VehicleNetworkSettings, that profile is null.
                    ctx.Items[VehicleNetworkProfileContextKey] = (src.NetworkSettings as VehicleNetworkSettings)?.VehicleNetworkProfile;

                    var mappedConfigModel = new M500Configuration
                    {
                        VehicleInfo = new Domain.WG.Configuration.VehicleInfo { VehicleId = src.DeviceId },
                        NetworkConfiguration = ctx.Mapper.Map<Domain.WG.Configuration.Vehicles.VehicleNetworkConfiguration>(src.NetworkSettings),
                        ArtificialIntelligence = ctx.Mapper.Map<Domain.WG.Configuration.ArtificialIntelligence>(deviceProfile)
                    };

                    // Login properties exist only when a login mode is set. Otherwise they stay
                    // null, which the check below relies on to skip RFID settings.
                    mappedConfigModel.LoginLogoutProperties =
                        deviceProfile.LoginMode.HasValue ? ctx.Mapper.Map<Domain.WG.Configuration.LoginLogoutProperties>(deviceProfile) : null;

                    mappedConfigModel.UsbProperties = ctx.Mapper.Map<Domain.WG.Configuration.UsbProperties>(deviceProfile);

                    if (mappedConfigModel.LoginLogoutProperties?.LoginMethod != null)
                    {
                        // RFID properties are attached only when the login map produced a
                        // LoginMethod, and they depend on both the login mode and the device's
                        // RFID config.
                        mappedConfigModel.LoginLogoutProperties.LoginMethod.RfidProperties =
                            VehicleConfigMappingProfileHelper.GetRfidProperties(_jsonSerializer, deviceProfile.LoginMode, src.RfidConfig);
                    }

                    // DepartmentInfo is dereferenced further down without a null check, so it must
                    // be non-null by the time that line runs, or the map throws.
                    DeviceConfigMappingProfileHelper.Update(mappedConfigModel, src, ctx.Mapper);

                    (mappedConfigModel.SystemInfo ??= new M500SystemInfo()).UpdateCommonSystemInfo(deviceProfile);

                    // Replaces any DisplaySettings left by the earlier steps with one built purely
                    // from the M500 text flags.
                    mappedConfigModel.SystemInfo.DisplaySettings = new Domain.WG.Configuration.DisplaySettings
                    {
                        OnScreenTextManagement = new Domain.WG.Configuration.OnScreenTextManagement
                        {
                            DiskUsage = deviceProfile.TextDiskUsage,
                            UsbUsage = deviceProfile.TextUsbUsage,
                            PatrolCarSpeed = deviceProfile.TextPatrolCarSpeed,
                            DateTime = deviceProfile.TextDateTime,
                            OfficerName = deviceProfile.TextOfficerName,
                            VehicleId = deviceProfile.TextVehicleId,
                            LightsStatus = deviceProfile.TextEmergencyLightsStatus,
                            SirenStatus = deviceProfile.TextSirenStatus,
                            RadarSpeeds = deviceProfile.TextRadarSpeeds,
                            GpsCoordinates = deviceProfile.TextGpsCoords,
                            BrakesStatus = deviceProfile.TextBrakesStatus,
                            Aux1Status = deviceProfile.TextAux1Status,
                            Aux2Status = deviceProfile.TextAux2Status,
                            Crash = deviceProfile.TextCrashDetection,
                            WirelessSignal = deviceProfile.TextWirelessSignal,
                            TransferStatus = deviceProfile.TextWirelessTransferStatus,
                            BwCameraStatus = deviceProfile.TextBodyWornCameraStatus,
                            WirelessMicStatus = deviceProfile.TextWirelessMicStatus
                        }
                    };

                    mappedConfigModel.SystemInfo.BlankScreenOnMovement = deviceProfile.OtherBlankScreenOnMovement;

                    // Critical events may override quality only when both critical-rule quality
                    // and high quality are allowed. Either flag false gives false.
                    mappedConfigModel.DepartmentInfo.EventTagsList.CriticalOverrideAllowed =
                        deviceProfile.CameraUseCriticalRulesForQuality && deviceProfile.CameraAllowHighQuality;

                    // Uses the DeviceProfileM500Config to M500RecordingProperties map defined
                    // below.
                    mappedConfigModel.RecordingProperties = ctx.Mapper.Map<M500RecordingProperties>(deviceProfile);

                    // A fresh trigger object replaces whatever the recording map produced. Common
                    // triggers are filled first, then the M500-only wireless-mic and group-member
                    // triggers.
                    mappedConfigModel.RecordingProperties.AutoStartStopTriggers = new M500AutoStartStopTriggerSettings();

                    mappedConfigModel.RecordingProperties.AutoStartStopTriggers
                        .UpdateRecordingPropertiesAutoStartStopTriggers(deviceProfile);

                    mappedConfigModel.RecordingProperties.AutoStartStopTriggers.WirelessMic = deviceProfile.AutoOnWirelessMic;

                    mappedConfigModel.RecordingProperties.AutoStartStopTriggers.GroupMemberStart = deviceProfile.GroupMemberStart;

                    // Both PAR policies share the same enable flag. AdvertiseMax turns the
                    // millisecond beacon timeout into a seconds string, e.g. 5000 gives "5s".
                    // DetectionThreshold is fixed at 1.
                    mappedConfigModel.RecordingProperties.PeerAssistedRecording = new Domain.WG.Configuration.Recording.RecordingProperties.PeerAssistedRecordingSettings
                    {
                        AdvertisementPolicy = new Domain.WG.Configuration.Recording.RecordingProperties.PeerAssistedRecordingSettings.AdvertisementPolicySettings
                        {
                            Enable = deviceProfile.ParEnabled,
                            AdvertiseMax = $"{deviceProfile.ParBeaconTimeoutMs / 1000}s"
                        },
                        EventPolicy = new Domain.WG.Configuration.Recording.RecordingProperties.PeerAssistedRecordingSettings.EventPolicySettings
                        {
                            Enable = deviceProfile.ParEnabled,
                            DetectionThreshold = 1,
                            MinRssi = deviceProfile.ParSensitivityRangeRssi
                        },
                        Guid = src.BasestationGuid
                    };

                    if (_isM500PeerAssistedRecordingV1Selected)
                    {
                        // V1 group id: the last two characters of the base station GUID string are
                        // parsed as hex, then reduced mod 255 to 0..254. For example, a GUID
                        // ending "1a" gives 26, and one ending "ff" gives 255 % 255 = 0, the same
                        // as "00".
                        mappedConfigModel.RecordingProperties.PeerAssistedRecording.GroupId = Convert.ToInt32(src.BasestationGuid.ToString()[^2..], 16) % 255;
                    }
                    else
                    {
                        mappedConfigModel.RecordingProperties.PeerAssistedRecording.PARVersion = 2;
                        // If ParGroupKey is missing or not a valid GUID, Guid.Empty is sent as the
                        // group key rather than failing the map.
                        mappedConfigModel.RecordingProperties.PeerAssistedRecording.GroupKey = Guid.TryParse(_generalSettings.ParGroupKey, out var groupKey) ? groupKey : Guid.Empty;
                        mappedConfigModel.RecordingProperties.PeerAssistedRecording.IdentityToken = src.IdentityToken;
                        // V2 uses a fixed 240-second time window regardless of device profile.
                        mappedConfigModel.RecordingProperties.PeerAssistedRecording.TimeWindow = "240s";
                    }

                    mappedConfigModel.Permissions = ctx.Mapper.Map<Domain.WG.Configuration.Permissions>(deviceProfile);
                    // JSON overrides from the device profile become override directives on the
                    // model.
                    mappedConfigModel.OverrideDirectives = ctx.Mapper.Map<IList<XmlOverrideDirective>>(src.DeviceProfile.Configuration.JsonOverrides);

                    // NetworkConfiguration comes from the network settings map at the start, so
                    // that map must return a non-null object or this line throws.
                    mappedConfigModel.NetworkConfiguration.BackendServerAuthentication = ctx.Mapper.Map<BackendServerAuthenticationDomain>(src.CertificateSecurityConfig);
                    mappedConfigModel.SystemInfo.SmartPhoneSettings = ctx.Mapper.Map<Domain.WG.Configuration.SmartPhoneSettings>(deviceProfile);
                    // Smart control is reported as enabled for the MDC platform when either smart
                    // control or its mobile security option is on.
                    mappedConfigModel.Collaboration = new Domain.WG.Configuration.Vehicles.Collaboration
                    {
                        SmartControlEnabled = new Domain.WG.Configuration.Vehicles.SmartControlEnabledElement
                        {
                            Platform = "MDC",
                            Value = deviceProfile.SmartControlEnabled || deviceProfile.SCMobileSecurityEnabled
                        }
                    };
                    return mappedConfigModel;
                });

            CreateMap<DeviceProfileM500Config, M500RecordingProperties>()
                .ConstructUsing((src, ctx) =>
                {
                    var recordingProperties = new M500RecordingProperties();
                    // The common extension runs first and must populate Events, which the next
                    // line dereferences. The M500-specific values are then layered on top.
                    recordingProperties.UpdateCommonRecordingProperties(src, ctx);
                    recordingProperties.Events.UsbReexportOlderThan = src.UsbReexportOlderThan;
                    DeviceConfigMappingProfileHelper.Update(recordingProperties, src, ctx);
                    recordingProperties.RecordStopConfirmation = src.CameraStopConfirmation;
                    return recordingProperties;
                });

            // Audio sources are listed in a fixed order with their internal id and display label.
            CreateMap<DeviceProfileM500Config, Domain.WG.Configuration.Vehicles.Recording.VehicleAudioSettings>()
                .ConstructUsing((src, _) =>
                {
                    var sources = new[]
                    {
                        new MicSource("wired1", src.Wired1Mic, "Wired 1 Mic"),
                        new MicSource("wired2", src.Wired2Mic, "Wired 2 Mic"),
                        new MicSource("cabinCamera", src.CabinCameraMic, "Cabin Camera Mic"),
                        new MicSource("wireless1", src.Wireless1Mic, "Wireless 1 Mic"),
                        new MicSource("wireless2", src.Wireless2Mic, "Wireless 2 Mic")
                    };

                    // Unconfigured microphones (null) are dropped before the helper builds the
                    // settings, and the remaining ones keep their array order.
                    return VehicleConfigMappingProfileHelper.CreateVehicleAudioSettings(sources.Where(ms => ms.Mic != null));
                });

            CreateMap<DeviceProfileM500Config, Domain.WG.Configuration.Recording.RecordingProperties.VideoSettings>()
                .ConstructUsing((src, ctx) =>
                {
                    // Camera position keys are paired with device-profile cameras, and unset
                    // positions are filtered out. The filter is lazy and runs when ToArray is
                    // called below.
                    var cameras = new Dictionary<string, DeviceProfileWGConfig.Camera>
                    {
                        { "front", src.CameraFront },
                        { "frontWide", src.CameraFrontWide },
                        { "cabin", src.CameraCabin },
                        { "rear", src.CameraRear },
                        { "leftSide", src.CameraLeft },
                        { "rightSide", src.CameraRight }
                    }.Where(kv => kv.Value != null);

                    var videoSettings = new Domain.WG.Configuration.Recording.RecordingProperties.VideoSettings
                    {
                        CameraSettings = VehicleConfigMappingProfileHelper.CreateCameraSettings(src),
                        Cameras = cameras.Select(entry =>
                        {
                            var deviceCamera = entry.Value;
                            var camera = VehicleConfigMappingProfileHelper.CreateCamera(entry, deviceCamera, ctx.Mapper);
                            // The secondary stream is mapped separately from the camera's
                            // Secondary settings after the helper builds the primary camera.
                            camera.SecondaryStream = ctx.Mapper.Map<Domain.WG.Configuration.Recording.RecordingProperties.CameraStream>(deviceCamera.Secondary);
                            return camera;
                        }).ToArray()
                    };

                    // With critical quality rules on, only tagged streams are uploaded and all
                    // streams are enabled. With them off, both values are "primary".
                    videoSettings.StreamUpload = src.CameraUseCriticalRulesForQuality ? "tagged" : "primary";
                    videoSettings.EnableStream = src.CameraUseCriticalRulesForQuality ? "all" : "primary";
                    // If this map runs without the top-level DeviceConfig map storing the key, or
                    // the network settings were not vehicle settings, the profile is null and
                    // IpCameras becomes an empty array.
                    ctx.Items.TryGetValue(VehicleNetworkProfileContextKey, out var vehicleNetworkProfileContextValue);
                    var vehicleNetworkProfile = vehicleNetworkProfileContextValue as VehicleNetworkProfile;
                    // Only network-profile entries whose device type is IpCamera become IP
                    // cameras. Each one is matched to its device-profile settings by ordinal
                    // number.
                    videoSettings.IpCameras = vehicleNetworkProfile?.IpCameras?
                        .Where(vehicleNetworkProfileIpCamera => vehicleNetworkProfileIpCamera.DeviceType == Domain.WG.DeviceType.IpCamera)
                        .Select(vehicleNetworkProfileIpCamera => CreateIpCamera(vehicleNetworkProfileIpCamera, src, ctx))
                        .ToArray() ?? Array.Empty<IpCameraDomain>();
                    // Set after CreateCameraSettings so that HDR always follows the
                    // critical-quality flag, overriding whatever the helper chose.
                    videoSettings.CameraSettings.EnableHdr = src.CameraUseCriticalRulesForQuality;
                    return videoSettings;
                });

            // USB port 2 is enabled when the Bluetooth adapter is enabled, or when a login mode is
            // set and is not Off. A null login mode alone leaves it disabled.
            CreateMap<DeviceProfileM500Config, Domain.WG.Configuration.UsbProperties>()
                .ConstructUsing((src, _) => new Domain.WG.Configuration.UsbProperties
                {
                    ExternalBluetoothAdapterEnabled = src.OtherEnableUsbBluetoothAdapter,
                    USBPort2Enabled = src.OtherEnableUsbBluetoothAdapter || src.LoginMode is not null and not DeviceConfig.Enums.DeviceProfileWGLoginMode.Off
                });
        }

        /// <summary>
        /// Selects the device-profile IP camera slot (1 to 4) for a network-profile camera. Any
        /// other ordinal throws ArgumentOutOfRangeException, which aborts the whole VideoSettings
        /// map.
        /// </summary>
        private static IpCameraDomain CreateIpCamera(IpCameraNetworkProfile networkProfileIpCamera, DeviceProfileM500Config deviceProfile, ResolutionContext ctx)
        {
            var deviceProfileIpCamera = networkProfileIpCamera.OrdinalNumber switch
            {
                1 => deviceProfile.CameraIp1,
                2 => deviceProfile.CameraIp2,
                3 => deviceProfile.CameraIp3,
                4 => deviceProfile.CameraIp4,
                _ => throw new ArgumentOutOfRangeException(nameof(networkProfileIpCamera.OrdinalNumber)),
            };

            // The helper combines the network entry with the matching slot's settings. The slot
            // may be null if that slot is not configured in the device profile.
            return VehicleConfigMappingProfileHelper.CreateIpCamera(networkProfileIpCamera, deviceProfileIpCamera, ctx.Mapper);
        }
    }
}
