/*
 * Builds an M500E device configuration from a generic device configuration by registering
 * AutoMapper maps. The root map hands construction to Map, which assembles the result section by
 * section through ctx.Mapper and the shared helper classes, then patches fields the maps leave
 * unset. The vehicle network profile travels through the resolution context's Items under one key:
 * Map stores it first, and the video-settings map reads it back to build IP cameras. The maps
 * therefore rely on running inside the same resolution context, with Map setting the key before
 * any nested mapping starts.
 */
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.DeviceConfig.Enums;
using Minotor.Boundary.DeviceConfig.Vehicles;
using Minotor.Boundary.DeviceConfig.Vehicles.M500E;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Domain.WG.Configuration;
using Minotor.Boundary.Domain.WG.Configuration.Recording;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500E;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles.Recording;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Services.WG.Mutators.Extensions;
using Minotor.Boundary.Services.WG.Mutators.Helpers;
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minotor.Boundary.Services.WG.Mutators
{
    /// <summary>
    /// AutoMapper profile whose maps are all registered in Init during construction; the injected
    /// serializer and settings are only read later, while a mapping runs.
    /// </summary>
    public class M500EConfigMappingProfile : Profile
    {
        /// <summary>
        /// Items key shared between Map, which writes the value, and the VideoSettings map, which
        /// reads it.
        /// </summary>
        private const string VehicleNetworkProfileContextKey = "M500EVehicleNetworkProfile";

        private readonly IJsonSerializer _jsonSerializer;
        private readonly GeneralSettings _generalSettings;

        public M500EConfigMappingProfile(IJsonSerializer jsonSerializer, GeneralSettings generalSettings)
        {
            _jsonSerializer = jsonSerializer;
            // With both flags on, a null source collection or object maps to null rather than an
            // empty instance, which is why later steps null-check the results.
            AllowNullCollections = true;
            AllowNullDestinationValues = true;
            _generalSettings = generalSettings;
            Init();
        }

        private void Init()
        {
            // AutoMapper's default construction is replaced entirely by Map, so all top-level
            // assembly happens there.
            CreateMap<Minotor.Boundary.DeviceConfig.DeviceConfig, M500EConfiguration>().ConstructUsing((src, ctx) => Map(src, ctx));

            // LoginMode USB disables the USB port, TruRadio and BLE enable it, and any other
            // value, including null, falls to the default and disables it.
            CreateMap<DeviceProfileM500EConfig, UsbProperties>().ConstructUsing((src, _) => new UsbProperties
            {
                USBPortEnabled = src.LoginMode switch
                {
                    DeviceProfileWGLoginMode.USB => false,
                    DeviceProfileWGLoginMode.TruRadio => true,
                    DeviceProfileWGLoginMode.BLE => true,
                    _ => false
                }
            });

            // WiFiHotspots is ignored so that member mapping after construction does not overwrite
            // the hotspot wrapper built below.
            CreateMap<M500ENetworkSettings, M500ENetworkConfiguration>()
                .ForMember(dest => dest.WiFiHotspots,
                    opt => opt.Ignore())
                .ConstructUsing((src, ctx) =>
                {
                    // A null source list leaves hotspots null, and an empty list gives an empty
                    // array; both select "Ethernet". For example, two hotspots give a length of 2
                    // and select "InternalWiFi".
                    var hotspots = src.WiFiHotspots?
                        .Select(x => ctx.Mapper.Map<VehicleWiFiHotspot>(x))
                        .ToArray();

                    var result = new M500ENetworkConfiguration
                    {
                        DvrEthernetConfiguration = ctx.Mapper.Map<DvrEthernetConfiguration>(src),
                        EthernetConfiguration =
                            ctx.Mapper.Map<EthernetConfiguration>(src.VehicleNetworkProfile),
                        WiFiHotspots = new VehicleWiFiHotspotsConfiguration
                        {
                            Hotspots = hotspots
                        },
                        BackendConnectivity = hotspots is { Length: > 0 } ? "InternalWiFi" : "Ethernet"
                    };

                    // Applied after the constructed fields are set, so the helper sees and can
                    // amend the finished object.
                    DeviceConfigMappingProfileHelper.Update(result, src);
                    return result;
                });

            // The source SSID doubles as the hotspot's friendly name.
            CreateMap<VehicleWifiHotspot, VehicleWiFiHotspot>()
                .ForMember(dest => dest.FriendlyName, opt => opt.MapFrom(src => src.SSID));

            CreateMap<DeviceProfileM500EConfig, M500ERecordingProperties>()
                .ConstructUsing((src, ctx) =>
                {
                    var result = new M500ERecordingProperties();

                    // Common recording fields are filled first, and the next line needs Events to
                    // be non-null at this point.
                    result.UpdateCommonRecordingProperties(src, ctx);
                    result.Events.UsbReexportOlderThan = src.EventsRewriteTime;

                    // The helper runs last, after the M500E-specific Events value is set.
                    DeviceConfigMappingProfileHelper.Update(result, src, ctx);

                    return result;
                });

            CreateMap<DeviceProfileM500EConfig, VehicleAudioSettings>()
                .ConstructUsing((src, _) =>
                {
                    // Only microphones that are present are passed on. For example, if only
                    // Wired1Mic and Camera2Mic are set, the helper receives two sources.
                    var audioSettings = VehicleConfigMappingProfileHelper.CreateVehicleAudioSettings(
                        new[]
                        {
                            new MicSource("wired1", src.Wired1Mic, "Wired 1 Mic"),
                            new MicSource("camera1", src.Camera1Mic, "Camera 1 Mic"),
                            new MicSource("camera2", src.Camera2Mic, "Camera 2 Mic"),
                            new MicSource("camera3", src.Camera3Mic, "Camera 3 Mic")
                        }.Where(ms => ms.Mic != null));

                    // Whatever microphone settings the helper produced are replaced with a fresh
                    // default instance.
                    audioSettings.MicrophoneSettings = new VehicleMicrophoneSettings();

                    return audioSettings;
                });

            CreateMap<DeviceProfileM500EConfig, RecordingProperties.VideoSettings>()
                .ConstructUsing((src, ctx) =>
                {
                    // Camera slots are keyed camera1 to camera3, and empty slots are dropped
                    // before the cameras are built.
                    var cameras = new Dictionary<string, DeviceProfileWGConfig.Camera>
                    {
                        { "camera1", src.Camera1 },
                        { "camera2", src.Camera2 },
                        { "camera3", src.Camera3 }
                    }.Where(kv => kv.Value is not null);

                    // A missing key, or a value that is not a VehicleNetworkProfile, leaves
                    // vehicleNetworkProfile null. This is the case whenever the map runs outside
                    // Map.
                    ctx.Items.TryGetValue(VehicleNetworkProfileContextKey, out var vehicleNetworkProfileContextValue);
                    var vehicleNetworkProfile = vehicleNetworkProfileContextValue as VehicleNetworkProfile;

                    // IpCameras keeps only M500Ecam entries; a null profile or null camera list
                    // yields an empty array rather than null.
                    return new RecordingProperties.VideoSettings
                    {
                        CameraSettings = VehicleConfigMappingProfileHelper.CreateCameraSettings(src),
                        Cameras = cameras
                            .Select(entry =>
                            {
                                var deviceCamera = entry.Value;

                                return VehicleConfigMappingProfileHelper.CreateCamera(entry, deviceCamera, ctx.Mapper);
                            })
                            .ToArray(),
                        IpCameras = vehicleNetworkProfile?.IpCameras?
                            .Where(vehicleNetworkProfileIpCamera => vehicleNetworkProfileIpCamera.DeviceType == DeviceType.M500Ecam)
                            .Select(vehicleNetworkProfileIpCamera => CreateIpCamera(vehicleNetworkProfileIpCamera, src, ctx))
                            .ToArray() ?? Array.Empty<RecordingProperties.IpCamera>()
                    };
                });
        }

        /// <summary>
        /// Translates the integration option into the platform string written to Collaboration. Any
        /// value other than the three listed throws and aborts the mapping.
        /// </summary>
        private static string GetPlatformValue(SmartControlIntegrationOptions smartControlIntegrationOptions)
        {
            return smartControlIntegrationOptions switch
            {
                SmartControlIntegrationOptions.AccessBoundNfc => "Mobile",
                SmartControlIntegrationOptions.MDC => "MDC",
                SmartControlIntegrationOptions.None => "NONE",
                _ => throw new ArgumentOutOfRangeException(nameof(smartControlIntegrationOptions),
                    smartControlIntegrationOptions, "Invalid SmartControlIntegrationOptions value.")
            };
        }

        /// <summary>
        /// Pairs a network-profile IP camera with the device-profile camera settings chosen by its
        /// ordinal number.
        /// </summary>
        private static RecordingProperties.IpCamera CreateIpCamera(Minotor.Boundary.DeviceConfig.IpCamera networkProfileIpCamera,
            DeviceProfileM500EConfig deviceProfile, ResolutionContext ctx)
        {
            // Ordinal 1 uses CameraIp1 and 2 uses CameraIp2; any other ordinal throws and fails
            // the whole configuration mapping.
            var deviceProfileIpCamera = networkProfileIpCamera.OrdinalNumber switch
            {
                1 => deviceProfile.CameraIp1,
                2 => deviceProfile.CameraIp2,
                _ => throw new ArgumentOutOfRangeException(nameof(networkProfileIpCamera),
                    networkProfileIpCamera,
                    "Only ordinal numbers 1 and 2 are supported for M500E IP cameras.")
            };

            return VehicleConfigMappingProfileHelper.CreateIpCamera(networkProfileIpCamera, deviceProfileIpCamera,
                ctx.Mapper);
        }

        /// <summary>
        /// Assembles the M500E configuration in a fixed order: context key, basic sections, shared
        /// update, system info, recording, permissions, overrides, collaboration, peer-assisted
        /// recording, then backend authentication.
        /// </summary>
        private M500EConfiguration Map(Minotor.Boundary.DeviceConfig.DeviceConfig src, ResolutionContext ctx)
        {
            // Later steps dereference deviceProfile without checks, so the M500E profile section
            // must be present.
            var deviceProfile = src.DeviceProfile.Configuration.M500E;
            // If NetworkSettings is not M500E settings, the cast gives null, and the mapped
            // NetworkConfiguration is then null because null destinations are allowed.
            var networkSettings = (src.NetworkSettings as M500ENetworkSettings);
            var vehicleNetworkProfile = (src.NetworkSettings as VehicleNetworkSettings)?.VehicleNetworkProfile;

            // See Items usage in the VideoSettings mapping
            ctx.Items[VehicleNetworkProfileContextKey] = vehicleNetworkProfile;

            var result = new M500EConfiguration
            {
                VehicleInfo = new VehicleInfo
                {
                    VehicleId = src.DeviceId
                },
                NetworkConfiguration = ctx.Mapper.Map<M500ENetworkConfiguration>(networkSettings),
                ArtificialIntelligence = ctx.Mapper.Map<ArtificialIntelligence>(deviceProfile),
                LoginLogoutProperties = deviceProfile.LoginMode != null
                    ? ctx.Mapper.Map<LoginLogoutProperties>(deviceProfile)
                    : null,
                UsbProperties = ctx.Mapper.Map<UsbProperties>(deviceProfile)
            };

            // RFID details are attached only when both the login properties and their LoginMethod
            // were produced.
            if (result.LoginLogoutProperties?.LoginMethod != null)
            {
                result.LoginLogoutProperties.LoginMethod.RfidProperties = VehicleConfigMappingProfileHelper
                    .GetRfidProperties(_jsonSerializer, deviceProfile.LoginMode, src.RfidConfig);
            }

            // Runs before SystemInfo is handled, so the ??= below keeps any SystemInfo this update
            // created and only creates one otherwise.
            DeviceConfigMappingProfileHelper.Update(result, src, ctx.Mapper);

            result.SystemInfo ??= new M500ESystemInfo();
            result.SystemInfo.UpdateCommonSystemInfo(deviceProfile);
            result.SystemInfo.SmartPhoneSettings = ctx.Mapper.Map<SmartPhoneSettings>(deviceProfile);

            // Uses the DeviceProfileM500EConfig to M500ERecordingProperties map registered in
            // Init.
            result.RecordingProperties = ctx.Mapper.Map<Domain.WG.Configuration.Vehicles.M500E.M500ERecordingProperties>(deviceProfile);
            // Any triggers set by the recording map are discarded and rebuilt from the device
            // profile.
            result.RecordingProperties.AutoStartStopTriggers = new M500EAutoStartStopTriggerSettings();
            result.RecordingProperties.AutoStartStopTriggers.UpdateRecordingPropertiesAutoStartStopTriggers(deviceProfile);

            // Set after the common trigger update, so this Aux3 value is the one that remains.
            result.RecordingProperties.AutoStartStopTriggers.Aux3Input = VehicleConfigMappingProfileHelper
                .MakeAutoStartStopTriggerWithAutoStop(deviceProfile.AutoOnAux3,
                    deviceProfile.AutoOnAux3Delay,
                    deviceProfile.AutoOnAux3AutoStop);

            result.Permissions = ctx.Mapper.Map<Permissions>(deviceProfile);

            // A null JsonOverrides maps to null rather than an empty list, because null
            // collections are allowed.
            result.OverrideDirectives = ctx.Mapper.Map<IList<XmlOverrideDirective>>(src.DeviceProfile.Configuration
                .JsonOverrides);

            // For example, MDC gives Platform "MDC" and Value true, while None gives "NONE" and
            // false.
            result.Collaboration = new Collaboration
            {
                SmartControlEnabled = new SmartControlEnabledElement
                {
                    Platform = GetPlatformValue(deviceProfile.SmartControlIntegrationOptions),
                    Value = (deviceProfile.SmartControlIntegrationOptions is not SmartControlIntegrationOptions.None)
                }
            };

            // AdvertiseMax converts milliseconds to a seconds string; for example, 5000 becomes
            // "5s". If ParGroupKey is missing or not a valid GUID, TryParse fails and GroupKey
            // becomes Guid.Empty.
            result.RecordingProperties.PeerAssistedRecording = new RecordingProperties.PeerAssistedRecordingSettings
            {
                AdvertisementPolicy = new RecordingProperties.PeerAssistedRecordingSettings.AdvertisementPolicySettings
                {
                    Enable = deviceProfile.ParEnabled,
                    AdvertiseMax = $"{deviceProfile.ParBeaconTimeoutMs / 1000}s"
                },
                EventPolicy = new RecordingProperties.PeerAssistedRecordingSettings.EventPolicySettings
                {
                    Enable = deviceProfile.ParEnabled,
                    DetectionThreshold = 1, // Hardcoded value
                    MinRssi = deviceProfile.ParSensitivityRangeRssi
                },
                Guid = src.BasestationGuid,
                PARVersion = 2, // Hardcoded value
                GroupKey = Guid.TryParse(_generalSettings.ParGroupKey, out var parGroupKey)
                    ? parGroupKey
                    : Guid.Empty,
                IdentityToken = src.IdentityToken,
                TimeWindow = "240s", // Hardcoded value
            };

            // NetworkConfiguration can be null (see the cast above), so authentication is attached
            // only when it exists.
            if (result.NetworkConfiguration != null)
            {
                result.NetworkConfiguration.BackendServerAuthentication =
                    ctx.Mapper.Map<BackendServerAuthentication>(src.CertificateSecurityConfig);
            }

            return result;
        }
    }
}
