/*
 * Turns one stored DeviceConfig entity into the M500 configuration document. Init registers
 * AutoMapper maps, one per target section, and the top-level map calls the others through
 * ctx.Mapper. The system, department and network sections are built from the whole DeviceConfig.
 * Recording properties and permissions are built from the M500 section alone, and the recording
 * map in turn calls the audio, video and stream maps. Enum members become fixed strings, and
 * negative numbers become empty durations through FormatDuration. The injected serializer and
 * logger are used only when a config is mapped, and only for the override JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.Domain.M500.Configuration;
using Minotor.Boundary.Serialization;
using Microsoft.Extensions.Logging;
using ALPR = Minotor.Boundary.Domain.M500.Configuration.ALPR;
using AudioSettings = Minotor.Boundary.Domain.M500.Configuration.RecordingProperties.AudioSettings;
using BackseatOccupantDetection = Minotor.Boundary.Domain.M500.Configuration.BackseatOccupantDetection;
using DistanceUnitTypes = Minotor.Boundary.DeviceConfig.DeviceProfileM500Config.DistanceUnitTypes;
using EthernetConfiguration = Minotor.Boundary.Domain.M500.Configuration.EthernetConfiguration;
using DeviceProfileCamera = Minotor.Boundary.DeviceConfig.DeviceProfileM500Config.Camera;
using MicRecording = Minotor.Boundary.DeviceConfig.DeviceProfileM500Config.MicRecording;
using ShowPlateDetections = Minotor.Boundary.DeviceConfig.DeviceProfileM500Config.ShowPlateDetections;
using Stream = Minotor.Boundary.Domain.M500.Configuration.RecordingProperties.CameraStream;
using TemperatureUnitTypes = Minotor.Boundary.DeviceConfig.DeviceProfileM500Config.TemperatureUnitTypes;
using Video = Minotor.Boundary.Domain.M500.Configuration.RecordingProperties.VideoSettings;
using CameraSettings = Minotor.Boundary.Domain.M500.Configuration.RecordingProperties.CameraSettings;

namespace Minotor.Boundary.Services.M500.Mutators
{
    /// <summary>
    /// Builds the M500 configuration from a stored device config through AutoMapper. Each target
    /// section has its own ConstructUsing map, and the top-level map composes them through
    /// ctx.Mapper. Enum values outside the known cases throw and stop the map, with one exception:
    /// override JSON that fails to parse is logged and dropped.
    /// </summary>
    public class DeviceConfigMappingProfile : Profile
    {
        /// <summary>
        /// Used only by the EventTag map, where it takes the place of a tag's own Identifier.
        /// </summary>
        private static readonly string EventCategoryIdentifier = "EventCategory";

        /// <summary>
        /// Read only by ParseJsonOverrides. It is called only from inside the top-level map lambda,
        /// so it runs at map time and not while the profile is being built.
        /// </summary>
        private readonly IJsonSerializer _jsonSerializer;

        /// <summary>
        /// Written to only when the override JSON cannot be deserialized. That failure is the one
        /// error in these maps that is logged instead of thrown.
        /// </summary>
        private readonly ILogger<DeviceConfigMappingProfile> _logger;

        /// <summary>
        /// Neither dependency is checked for null here. They are stored and used later, when a
        /// mapper built from this profile maps a DeviceConfig.
        /// </summary>
        public DeviceConfigMappingProfile(IJsonSerializer jsonSerializer,
            ILogger<DeviceConfigMappingProfile> logger)
        {
            // The fields are assigned before Init so the instance the map lambdas capture already
            // holds them. The lambdas themselves run only later, at map time.
            _jsonSerializer = jsonSerializer;
            _logger = logger;

            // These settings let null collections and null destination values through as null
            // instead of turning them into empty objects. The audio, camera and override mappings
            // rely on that.
            AllowNullCollections = true;
            AllowNullDestinationValues = true;
            // Init only registers maps. None of the ConstructUsing lambdas runs until a mapper
            // built from this profile is asked to map a DeviceConfig.
            Init();
        }

        /// <summary>
        /// The order of the CreateMap calls does not matter. Each ctx.Mapper.Map call looks up its
        /// target map by type at map time, so the top-level map can call maps that are registered
        /// further down.
        /// </summary>
        private void Init()
        {
            // Fills identity fields straight from the entity and hands the larger sections to
            // their own maps. DeviceInfo.DeviceId and VehicleInfo.VehicleId both receive
            // src.DeviceId. The LVS block is not read from the profile at all: an empty server IP,
            // control port 25820 and every flag false. The AI block is copied from the M500
            // section. For example, AiShowPlateDetections AllowOnOff becomes "allowOnOff", and
            // AiBackseatDetectionEnabled true becomes CabinCameraAutoOn "on". Any other
            // plate-detection value throws before the object is returned.
            CreateMap<DeviceConfig.DeviceConfig, M500Configuration>()
                .ConstructUsing((src, ctx) =>
                {
                    // The M500 section and the configuration object must both be non-null. Nearly
                    // every mapping below reads them without a null check. JsonOverrides may be
                    // null and is then simply skipped.
                    var deviceProfile = src.DeviceProfile.Configuration.M500;
                    // When the parse fails, ParseJsonOverrides returns null. The ?. on
                    // OverrideDirectives then leaves that field null, so bad override text never
                    // stops the rest of the configuration from being built.
                    var jsonOverrides = src.DeviceProfile.Configuration.JsonOverrides != null
                        ? ParseJsonOverrides(src.DeviceProfile.Configuration.JsonOverrides)
                        : null;

                    // ContentsRevision is a new GUID on every map. Mapping the same stored config
                    // twice therefore gives two different revisions.
                    var configuration = new M500Configuration
                    {
                        DeviceConfigurationId = src.Id,
                        ConfigName = src.DeviceProfile.Name,
                        ContentsRevision = Guid.NewGuid().ToString(),
                        ConfigSource = "elx",
                        AgencyId = src.AgencyId,
                        SystemInfo = ctx.Mapper.Map<SystemInfo>(src),
                        DeviceInfo = new DeviceInfo
                        {
                            DeviceId = src.DeviceId
                        },
                        VehicleInfo = new VehicleInfo
                        {
                            VehicleId = src.DeviceId
                        },
                        DepartmentInfo = ctx.Mapper.Map<DepartmentInfo>(src),
                        NetworkConfiguration = ctx.Mapper.Map<NetworkConfiguration>(src),
                        RecordingProperties = ctx.Mapper.Map<RecordingProperties>(deviceProfile),
                        Permissions = ctx.Mapper.Map<Permissions>(deviceProfile),
                        LvsConfiguration = new LvsConfiguration
                        {
                            LvsServerIp = "",
                            LvsCtlPort = 25820,
                            AllowLiveAudioStreaming = false,
                            AllowLiveVideoStreaming = false,
                            LvsConfirmation = false,
                            LvsDisplay = false,
                            LvsSound = false
                        },
                        ArtificialIntelligence = new ArtificialIntelligence
                        {
                            Enabled = deviceProfile.AiEnabled,
                            ALPR = new ALPR
                            {
                                Enabled = deviceProfile.AiAlprEnabled,
                                DisplayALPRBoundingBoxes = deviceProfile.AiShowPlateDetections switch
                                {
                                    ShowPlateDetections.AlwaysOn => "alwaysOn",
                                    ShowPlateDetections.AlwaysOff => "alwaysOff",
                                    ShowPlateDetections.AllowOnOff => "allowOnOff",
                                    _ => throw new ArgumentOutOfRangeException()
                                }
                            },
                            BackseatOccupantDetection = new BackseatOccupantDetection
                            {
                                CabinCameraAutoOn = deviceProfile.AiBackseatDetectionEnabled ? "on" : "off"
                            }
                        },
                        OverrideDirectives = jsonOverrides?.Xml
                    };

                    // The object returned here is the finished result of this map.
                    // OverrideDirectives is null either when no override text was stored or when
                    // parsing failed.
                    return configuration;
                });

            // NetworkSettings, its Dns object and VehicleNetworkProfile are dereferenced directly,
            // so all of them must be non-null. An unknown radio type throws.
            CreateMap<DeviceConfig.DeviceConfig, NetworkConfiguration>()
                .ConstructUsing((src, ctx) =>
                {
                    // Taken once because four fields of DvrEthernetConfiguration and all of
                    // EthernetConfiguration read from it.
                    var vehicleNetworkProfile = src.NetworkSettings.VehicleNetworkProfile;

                    // Primary and secondary host and port are copied as stored, with no fallback
                    // between them. The DHCP flag and the custom IP, netmask and gateway are
                    // copied together, so the custom addresses are passed on even when DHCP is
                    // enabled. The radio type becomes the string spelled like its enum member, for
                    // example MikroTik becomes "MikroTik". The radio username, password and IP are
                    // copied verbatim. The LTE block is fixed: roaming off, "None" for location,
                    // streaming and upload, and "All" event types.
                    var networkConfiguration = new NetworkConfiguration
                    {
                        BackendServerDomainName = src.NetworkSettings.PrimaryHost,
                        BackendServerPort = src.NetworkSettings.PrimaryPort,
                        SecondaryBackendServerDomainName = src.NetworkSettings.SecondaryHost,
                        SecondaryBackendServerPort = src.NetworkSettings.SecondaryPort,
                        DnsServer1 = src.NetworkSettings.Dns.DnsServer1,
                        DnsServer2 = src.NetworkSettings.Dns.DnsServer2,
                        DvrEthernetConfiguration = new DvrEthernetConfiguration
                        {
                            DHCPClient = vehicleNetworkProfile.DhcpEnabled,
                            IpAddress = vehicleNetworkProfile.CustomIpAddress,
                            Netmask = vehicleNetworkProfile.CustomNetworkMask,
                            Gateway = vehicleNetworkProfile.CustomGateway
                        },
                        EthernetConfiguration = new EthernetConfiguration
                        {
                            WirelessType = vehicleNetworkProfile.WirelessRadioType switch
                            {
                                VehicleNetworkProfile.WirelessRadioTypeEnum.Wired => "Wired",
                                VehicleNetworkProfile.WirelessRadioTypeEnum.Ubiqiti => "Ubiqiti",
                                VehicleNetworkProfile.WirelessRadioTypeEnum.Generic => "Generic",
                                VehicleNetworkProfile.WirelessRadioTypeEnum.MikroTik => "MikroTik",
                                _ => throw new ArgumentOutOfRangeException()
                            },
                            User = vehicleNetworkProfile.WirelessRadioUsername,
                            Password = vehicleNetworkProfile.WirelessRadioPassword,
                            DeviceIpAddress = vehicleNetworkProfile.WirelessRadioIpAddress
                        },
                        Lte = new LteConfiguration
                        {
                            RoamingEnable = false,
                            ConnectForLocation = "None",
                            ConnectForStreaming = "None",
                            ConnectForUpload = "None",
                            EventTypesToUpload = "All"
                        }
                    };

                    return networkConfiguration;
                });

            // The source here is the whole DeviceConfig, not just the M500 section.
            // AdminPasswordHash and DefaultLocale live outside the profile, so the map reads the
            // M500 section again itself.
            CreateMap<DeviceConfig.DeviceConfig, SystemInfo>()
                .ConstructUsing((deviceConfig, ctx) =>
                {
                    var config = deviceConfig.DeviceProfile.Configuration.M500;

                    // A null unit falls back to the enum's default value. If that default is not
                    // one of the listed cases, the switch below throws even for an unset unit.
                    var distanceUnit = config.DistanceUnit ?? default;
                    var temperatureUnit = config.TemperatureUnit ?? default;

                    // The shutdown timeouts append "s" to the raw integers; for example,
                    // PwrIgnitionShutdownWirelessTimeout 30 gives "30s". They do not go through
                    // FormatDuration. Locale falls back to DefaultLocale when it is null or
                    // exactly "auto", and any other value, such as "fr-FR", is kept. The GPS
                    // output format is the enum member's name in upper case. MaxBatteryChargeTime
                    // "5h" and RadarType 0 are fixed and not read from the profile. Every
                    // on-screen text flag is copied one-to-one.
                    var system = new SystemInfo
                    {
                        AdminPassword = deviceConfig.AdminPasswordHash,
                        AllowCovert = config.OtherAllowCovertMode,
                        SpeedUnit = distanceUnit switch
                        {
                            DistanceUnitTypes.Kph => "Kph",
                            DistanceUnitTypes.Mph => "Mph",
                            _ => throw new ArgumentOutOfRangeException(
                                $"Invalid distance unit: {config.DistanceUnit}")
                        },
                        TimeZoneName = config.TimeZone,
                        Locale =
                            config.Locale == null || config.Locale == "auto"
                                ? deviceConfig.DefaultLocale
                                : config.Locale,
                        ShutdownTimeouts = new ShutdownTimeouts
                        {
                            MaxBatteryChargeTime = "5h",
                            WirelessBeforeShutdown = config.PwrIgnitionShutdownWirelessTimeout + "s",
                            PendingShutdown = new PendingShutdown
                            {
                                AutoStopRecording = config.PwrStopOnIgnitionShutdownTimer,
                                Value = config.PwrIgnitionShutdownDeviceTimeout + "s"
                            }
                        },
                        DisplaySettings = new DisplaySettings
                        {
                            OnScreenTextManagement = new OnScreenTextManagement
                            {
                                DiskUsage = config.TextDiskUsage,
                                UsbUsage = config.TextUsbUsage,
                                PatrolCarSpeed = config.TextPatrolCarSpeed,
                                DateTime = config.TextDateTime,
                                OfficerName = config.TextOfficerName,
                                VehicleId = config.TextVehicleId,
                                LightsStatus = config.TextEmergencyLightsStatus,
                                SirenStatus = config.TextSirenStatus,
                                RadarSpeeds = config.TextRadarSpeeds,
                                GpsCoordinates = config.TextGpsCoords,
                                BrakesStatus = config.TextBrakesStatus,
                                Aux1Status = config.TextAux1Status,
                                Aux2Status = config.TextAux2Status,
                                Crash = config.TextCrashDetection,
                                WirelessSignal = config.TextWirelessSignal,
                                TransferStatus = config.TextWirelessTransferStatus,
                                BwCameraStatus = config.TextBodyWornCameraStatus
                            }
                        },
                        Gps = new GpsSettings
                        {
                            OutputFormat = config.GpsFormat.ToString().ToUpper(),
                            IncludeSpeedInMetadata = config.GpsIncludeVehicleSpeedInMetadataFile
                        },
                        TemperatureSettings = new TemperatureSettings
                        {
                            TemperatureUnits = temperatureUnit switch
                            {
                                TemperatureUnitTypes.Celsius => "Celsius",
                                TemperatureUnitTypes.Fahrenheit => "Fahrenheit",
                                _ => throw new ArgumentOutOfRangeException(
                                    $"Invalid temperature unit: {config.TemperatureUnit}")
                            }
                        },
                        PowerBehavior = new PowerBehavior
                        {
                            AutoOn = config.PwrStartDvrOnIgnition,
                            AutoOff = config.PwrStopDvrOnIgnition,
                            AllowSystemPowerOffWhenVehicleOn = config.PwrCanStopDvrWhileIgnitionOn
                        },
                        BlankScreenOnMovement = config.OtherBlankScreenOnMovement,
                        Radar = new Radar
                        {
                            RadarType = 0
                        }
                    };

                    return system;
                });

            // DepartmentId takes the same AgencyId as the top-level AgencyId, and Name is null.
            // Each stored tag goes through the EventTag map below, so one bad tag fails the whole
            // department section.
            CreateMap<DeviceConfig.DeviceConfig, DepartmentInfo>()
                .ConstructUsing((deviceConfig, ctx) =>
                {
                    // EventTags must be non-null, because Select is called on it directly. An
                    // empty list produces an empty tag array.
                    var eventTags = deviceConfig.EventTags;
                    var criticalRulesForQuality = deviceConfig.DeviceProfile.Configuration.M500
                        .CameraUseCriticalRulesForQuality;
                    // The two flags are read together so that CriticalOverrideAllowed is true only
                    // when critical rules for quality and high-quality recording are both enabled.
                    var allowRecordOnHigh = deviceConfig.DeviceProfile.Configuration.M500.CameraAllowHighQuality;

                    // ShowServerRetention is fixed at false. For example, critical rules on with
                    // high quality off gives CriticalOverrideAllowed false.
                    var departmentInfo = new DepartmentInfo
                    {
                        Name = null,
                        DepartmentId = deviceConfig.AgencyId,
                        EventTagsList = new DepartmentInfo.EventTagList
                        {
                            CriticalOverrideAllowed = criticalRulesForQuality && allowRecordOnHigh,
                            ShowServerRetention = false,
                            EventTags =
                                eventTags.Select(tag => ctx.Mapper.Map<DepartmentInfo.EventTag>(tag)).ToArray()
                        }
                    };

                    return departmentInfo;
                });


            // For Custom tags, AnswerItems keep the order of tag.Options, and each item's Order is
            // copied from the option, not sorted or renumbered. MDT and Upload answers leave
            // AnswerItems unset.
            CreateMap<EventTag, DepartmentInfo.EventTag>()
                .ConstructUsing((tag, ctx) =>
                {
                    // Each tag type maps to a fixed Type/Value pair: MDT gives 1/2, Upload gives
                    // 1/1, and Custom gives 0/0 with answer items. Only Custom tags read Options,
                    // so a Custom tag with null Options throws. Any other type throws instead of
                    // producing a tag, and that failure aborts the whole configuration map.
                    var answer = tag.Type switch
                    {
                        EventTag.ValueType.MDT => new DepartmentInfo.Answer
                        {
                            Type = 1,
                            Value = 2
                        },
                        EventTag.ValueType.Upload => new DepartmentInfo.Answer
                        {
                            Type = 1,
                            Value = 1
                        },
                        EventTag.ValueType.Custom =>
                            new DepartmentInfo.Answer
                            {
                                Type = 0,
                                Value = 0,
                                AnswerItems = tag.Options.Select(option => new DepartmentInfo.AnswerItem
                                {
                                    Caption = option.Label,
                                    Critical = option.Critical,
                                    Default = option.Default,
                                    Order = option.Order
                                }).ToArray()
                            },
                        _ => throw new ArgumentOutOfRangeException(
                            $"Invalid event tag for department info: {tag.Type}")
                    };

                    // A tag marked as the event category always uses the fixed "EventCategory"
                    // field name, whatever its own identifier is. Two such tags therefore share
                    // the same Field value.
                    var eventTag = new DepartmentInfo.EventTag
                    {
                        Field = tag.IsEventCategory
                            ? EventCategoryIdentifier
                            : tag.Identifier,
                        Order = tag.ListPosition,
                        Required = tag.Required,
                        Prompt = new DepartmentInfo.Prompt
                        {
                            Timeout = tag.Timeout,
                            Value = tag.Label
                        },
                        Answer = answer,
                        Visible = true
                    };

                    // Every produced tag has Visible true. Prompt carries the tag's Label and its
                    // Timeout unchanged. Order comes from ListPosition, so a tag's position in the
                    // EventTags array does not decide its order.
                    return eventTag;
                });

            // Negative values in the stored profile mean "not set". PreEvent, PeriodicAlert and
            // MaxEventTime then become "" instead of a negative duration. PromptStopTime is
            // enabled only when AutoStopPromptDelay is 0 or more, so -1 gives Value false with
            // Delay "". ExcessiveSpeed follows the same rule, while Speed still carries the raw
            // value, e.g. -1.
            CreateMap<DeviceProfileM500Config, RecordingProperties>()
                .ConstructUsing((src, ctx) =>
                {
                    // Limits is fixed at zero files, "0s" and size 0. Lights, siren and both aux
                    // inputs share the single AutoDelay value, and each has its own UseDelay flag.
                    // With AutoOnLights true, AutoOnLightsUseDelay false and AutoDelay 10, the
                    // trigger gets Delay "0s" and Value true; with the flag true it gets "10s".
                    // PromptStopTime always passes useDelay true, so its delay is the prompt delay
                    // itself. Audio and video are built by their own maps from this same profile.
                    var properties = new RecordingProperties
                    {
                        AlwaysRecordToStorage = src.CameraRatf,
                        RecordStopConfirmation = src.CameraStopConfirmation,
                        Events = new RecordingProperties.EventSettings
                        {
                            PreEvent = FormatDuration(src.PreEventRecording),
                            UsbReexportOlderThan = src.UsbReexportOlderThan,
                            PeriodicAlert = FormatDuration(src.RecReminderAlerts),
                            MaxEventTime = FormatDuration(src.AutoStopMaxEventTime)
                        },
                        Limits = new RecordingProperties.LimitSettings
                        {
                            NumberOfFiles = 0,
                            Duration = "0s",
                            Size = 0
                        },
                        AutoStartStopTriggers = new RecordingProperties.AutoStartStopTriggerSettings
                        {
                            PromptStopTime = MakeAutoStartStopTrigger(
                                src.AutoStopPromptDelay >= 0,
                                true,
                                src.AutoStopPromptDelay),
                            EmergencyLights = MakeAutoStartStopTrigger(
                                src.AutoOnLights,
                                src.AutoOnLightsUseDelay,
                                src.AutoDelay),
                            Siren = MakeAutoStartStopTrigger(
                                src.AutoOnSiren,
                                src.AutoOnSirenUseDelay,
                                src.AutoDelay),
                            Aux1Input = MakeAutoStartStopTrigger(
                                src.AutoOnAux1,
                                src.AutoOnAux1UseDelay,
                                src.AutoDelay),
                            Aux2Input = MakeAutoStartStopTrigger(
                                src.AutoOnAux2,
                                src.AutoOnAux2UseDelay,
                                src.AutoDelay),
                            Crash = src.AutoOnCrash,
                            GroupMemberStart = src.GroupMemberStart,
                            ExcessiveSpeed = src.AutoOnSpeed >= 0,
                            Speed = src.AutoOnSpeed,
                            WirelessMic = src.AutoOnWirelessMic
                        },
                        AudioRecordingSettings = ctx.Mapper.Map<RecordingProperties.AudioSettings>(src),
                        VideoRecordingSettings = ctx.Mapper.Map<RecordingProperties.VideoSettings>(src)
                    };

                    return properties;
                });


            CreateMap<DeviceProfileM500Config, RecordingProperties.AudioSettings>()
                .ConstructUsing((src, ctx) =>
                {
                    // Microphones that are null in the profile are left out of the list, so the
                    // array can hold zero to five entries. Their order stays fixed as wired1,
                    // wired2, cabinCamera, wireless1, wireless2. A null custom name falls back to
                    // the default label for that slot.
                    var microphones = new[]
                        {
                            (name: "wired1", mic: src.Wired1Mic, defaultCustomName: "Wired 1 Mic"),
                            (name: "wired2", mic: src.Wired2Mic, defaultCustomName: "Wired 2 Mic"),
                            (name: "cabinCamera", mic: src.CabinCameraMic, defaultCustomName: "Cabin Camera Mic"),
                            (name: "wireless1", mic: src.Wireless1Mic, defaultCustomName: "Wireless 1 Mic"),
                            (name: "wireless2", mic: src.Wireless2Mic, defaultCustomName: "Wireless 2 Mic")
                        }
                        .Where(ms => ms.mic != null)
                        .Select(ms => new RecordingProperties.Microphone
                        {
                            Name = ms.name,
                            Mode = ms.mic.Recording switch
                            {
                                MicRecording.OnAlways => "on",
                                MicRecording.OnWithCamera => "eventOnly",
                                MicRecording.Off => "off",
                                _ => throw new ArgumentOutOfRangeException()
                            },
                            AllowMicMute = ms.mic.CanMute,
                            ActivateMicOnRecord = ms.mic.UnmuteOnRecording,
                            CustomMicName = ms.mic.CustomMicName ?? ms.defaultCustomName
                        });

                    // ToArray runs the lazy Where/Select above. An unknown Recording value
                    // therefore throws here, and with no microphones configured the array is
                    // empty, not null.
                    var audioSettings = new RecordingProperties.AudioSettings
                    {
                        Microphones = microphones.ToArray()
                    };

                    return audioSettings;
                });

            // Builds the video section. The camera list and the stream-level flags both come from
            // the same M500 profile object.
            CreateMap<DeviceProfileM500Config, RecordingProperties.VideoSettings>()
                .ConstructUsing((src, ctx) =>
                {
                    // The keys are the camera names the recorder expects. Null cameras are
                    // dropped, so the array holds only the configured cameras, in the order front,
                    // frontWide, cabin, rear.
                    var cameras = new Dictionary<string, DeviceProfileCamera>
                        {
                            {
                                "front",
                                src.CameraFront
                            },
                            {
                                "frontWide",
                                src.CameraFrontWide
                            },
                            {
                                "cabin",
                                src.CameraCabin
                            },
                            {
                                "rear",
                                src.CameraRear
                            }
                        }
                        .Where(kv => kv.Value != null)
                        .Select(entry =>
                        {
                            // Splits each dictionary entry into the camera's recorder name and its
                            // profile settings for the initializer below.
                            var (name, camera) = (entry.Key, entry.Value);

                            // This lambda runs only when cameras.ToArray() further down enumerates
                            // the sequence. A camera with no UserPermissions keeps
                            // SelectPermissions null, while an unknown value throws. For example,
                            // CanBeOnOrBackground becomes "AllowOnOrBackground". Primary and
                            // Secondary are handed to the Stream map as they are. With the null
                            // settings from the constructor, a missing stream comes back null, not
                            // as an empty stream.
                            var config = new RecordingProperties.Camera
                            {
                                Name = name,
                                SelectPermissions = camera.UserPermissions switch
                                {
                                    null => null,
                                    DeviceProfileM500Config.CameraUserPermissions.MustBeAlwaysOn => "ForceOn",
                                    DeviceProfileM500Config.CameraUserPermissions.CanBeOnOrOff => "AllowOnOrOff",
                                    DeviceProfileM500Config.CameraUserPermissions.CanBeOnOrBackground =>
                                        "AllowOnOrBackground",
                                    DeviceProfileM500Config.CameraUserPermissions.CanBeOnOrBackgroundOrOff =>
                                        "AllowOnOrBackgroundOrOff",
                                    _ => throw new ArgumentOutOfRangeException()
                                },
                                PrimaryStream = ctx.Mapper.Map<Stream>(camera.Primary),
                                SecondaryStream = ctx.Mapper.Map<Stream>(camera.Secondary)
                            };


                            return config;
                        });

                    // One flag drives both stream fields. With critical rules on, uploads are
                    // "tagged" and all streams are enabled; with them off, only the primary stream
                    // is uploaded and enabled.
                    var videoSettings = new Video
                    {
                        StreamUpload = src.CameraUseCriticalRulesForQuality ? "tagged" : "primary",
                        EnableStream = src.CameraUseCriticalRulesForQuality ? "all" : "primary",
                        CameraSettings = new CameraSettings
                        {
                            EnableHdr = src.CameraAllowHighQuality,
                            LensDistortionCorrection = src.CameraLensDistortionCorrection,
                            SyririoLogo = src.WatermarkShowCompanyLogo,
                            TimeStampWatermark = src.WatermarkShowTimeStamp,
                            DeviceIDWatermark = src.WatermarkShowDeviceId,
                        },
                        Cameras = cameras.ToArray()
                    };

                    return videoSettings;
                });

            // Resolution is ignored as a member because it is set inside ConstructUsing from the
            // enum. Automatic member mapping would otherwise try to fill it again from the source
            // enum.
            CreateMap<DeviceProfileM500Config.Stream, Stream>()
                .ForMember(dest => dest.Resolution, opt => opt.Ignore())
                .ConstructUsing((src, ctx) =>
                {
                    // Each resolution member becomes its display form; for example, Hd_720 becomes
                    // "720p" and Low_480p becomes "480p". Quality becomes the member's own name.
                    // FrameRate is copied with no range check.
                    var stream = new Stream
                    {
                        Resolution = src.Resolution switch
                        {
                            DeviceProfileM500Config.Resolution.Hd_1080 => "1080p",
                            DeviceProfileM500Config.Resolution.Hd_720 => "720p",
                            DeviceProfileM500Config.Resolution.Low_480p => "480p",
                            _ => throw new ArgumentOutOfRangeException()
                        },
                        Quality = src.Quality switch
                        {
                            DeviceProfileM500Config.Quality.High => "High",
                            DeviceProfileM500Config.Quality.Medium => "Medium",
                            DeviceProfileM500Config.Quality.Low => "Low",
                            _ => throw new ArgumentOutOfRangeException()
                        },
                        FrameRate = src.FrameRate
                    };

                    return stream;
                });

            // Built from the M500 section alone. SetDateTime copies InCarCanEditDateTime.
            // VideoAccess turns Current into "all", None into "none" and ThisSessionOnly into
            // "sinceLogin".
            CreateMap<DeviceProfileM500Config, Permissions>()
                .ConstructUsing((src, ctx) =>
                {
                    // Radar type changes are always disallowed. Video access comes from the review
                    // permission, and an unknown value throws with that value in the message.
                    var permissions = new Permissions
                    {
                        SetDateTime = src.InCarCanEditDateTime,
                        SetRadarType = false,
                        VideoAccess = src.InCarReviewPermission switch
                        {
                            DeviceProfileM500Config.ReviewPermission.Current => "all",
                            DeviceProfileM500Config.ReviewPermission.None => "none",
                            DeviceProfileM500Config.ReviewPermission.ThisSessionOnly => "sinceLogin",
                            _ => throw new ArgumentOutOfRangeException(
                                $"Invalid InCarReviewPermission: {src.InCarReviewPermission}")
                        }
                    };

                    return permissions;
                });
        }

        // If duration is less than 0 this yields an empty string
        private static string FormatDuration(int duration) => duration < 0 ? "" : $"{duration}s";

        /// <summary>
        /// Value and Delay are set independently, so a disabled trigger still carries a delay
        /// string. When useDelay is false the delay is 0, giving "0s" rather than "". For example,
        /// (false, true, 15) gives Value false and Delay "15s", and (true, true, -1) gives Delay
        /// "".
        /// </summary>
        private static RecordingProperties.AutoStartStopTrigger MakeAutoStartStopTrigger(
            bool enabled, bool useDelay, int delay)
        {
            return new RecordingProperties.AutoStartStopTrigger
            {
                Delay = FormatDuration(useDelay ? delay : 0),
                Value = enabled
            };
        }

        /// <summary>
        /// Any exception from the serializer is caught and logged, and the method returns null. A
        /// malformed override string therefore never reaches the caller as an exception.
        /// </summary>
        private DeviceProfileJsonOverrides ParseJsonOverrides(string value)
        {
            // The whole override string is deserialized in one call. Only the Xml property of the
            // result is used, by the top-level map.
            try
            {
                return _jsonSerializer.Deserialize<DeviceProfileJsonOverrides>(value);
            }
            catch (Exception ex)
            {
                // The exception is logged, but the override text itself is not included in the
                // message.
                _logger.LogError(ex, "Unable to deserialize JsonOverrides");
                // The top-level map turns this null into a null OverrideDirectives and carries on
                // building the rest of the configuration.
                return null;
            }
        }
    }
}
