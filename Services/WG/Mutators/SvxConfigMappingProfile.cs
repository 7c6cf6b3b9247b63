/*
 * Maps a device configuration into an SVX device configuration with AutoMapper, and registers the
 * smaller maps that the main map calls through ctx.Mapper: recording properties, the officer list,
 * officer details and buttons. The main map builds the network configuration first, then runs the
 * shared helper update, then fills system info, recording, peer-assisted recording, working mode,
 * officers, overrides, department info and backend authentication in that order. Much of the data
 * comes from the SVX section of the device profile. Unknown working modes, button names or button
 * functions throw ArgumentOutOfRangeException, which aborts the whole mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.DeviceConfig.Bodyworn;
using Minotor.Boundary.DeviceConfig.Bodyworn.SVX;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Domain.WG.Configuration;
using Minotor.Boundary.Domain.WG.Configuration.Bodyworn;
using Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;
using Minotor.Boundary.Domain.WG.Configuration.Recording;

namespace Minotor.Boundary.Services.WG.Mutators
{
    public class SvxConfigMappingProfile : Profile
    {
        /// <summary>
        /// Read only by the main map, for the peer-assisted recording group key.
        /// </summary>
        private readonly GeneralSettings _generalSettings;

        public SvxConfigMappingProfile(GeneralSettings generalSettings)
        {
            _generalSettings = generalSettings;
            // With these two flags AutoMapper keeps null source collections and values as null
            // instead of creating empty ones. That is why later steps guard with ??= or return
            // null.
            AllowNullCollections = true;
            AllowNullDestinationValues = true;
            // The maps are registered here, so the settings must be passed in before any mapping
            // runs.
            Init();
        }

        private void Init()
        {
            CreateMap<DeviceConfig.DeviceConfig, SvxConfiguration>().ConstructUsing((src, ctx) =>
            {
                var svxConfig = src.DeviceProfile.Configuration.SVX;

                var result = new SvxConfiguration
                {
                    NetworkConfiguration = CreateNetworkConfiguration(src, ctx)
                };

                // This runs after NetworkConfiguration is set and before the SystemInfo fields
                // below, so the assignments that follow take precedence over anything the helper
                // wrote to those same members.
                DeviceConfigMappingProfileHelper.Update(result, src, ctx.Mapper);
                result.SystemInfo ??= new SvxSystemInfo();
                // Resolved through a map registered elsewhere, from the whole SVX config.
                result.SystemInfo.SmartPhoneSettings = ctx.Mapper.Map<SmartPhoneSettings>(svxConfig);
                result.SystemInfo.Gps.ForceOff = svxConfig.GpsForceOff;
                // Called twice, here and in AgencyLedSettings, so the two properties hold separate
                // instances with the same LED value.
                result.SystemInfo.EnableRecordingIndicationInCovert = GetEnableRecordingIndicationInCovert(svxConfig);
                result.SystemInfo.AgencyLedSettings = new SvxAgencyLedSettings
                {
                    FrontLedOff = svxConfig.DisableFrontLedIndicatorRecordingStatus,
                    EnableRecordingIndicationInCovert = GetEnableRecordingIndicationInCovert(svxConfig)
                };
                result.SystemInfo.PowerSettings = new SvxPowerSettings
                {
                    StatusLedOn = svxConfig.EnableLedIndicatorDeviceActive,
                    AutobootChargeOnly = svxConfig.AutoBootToChargeOnlyModeEnabled
                };
                result.SystemInfo.AllowCovert = new SvxAllowCovert
                {
                    Value = svxConfig.OtherAllowCovertMode,
                    ForwardToRadio = svxConfig.ForwardToRadio,
                    FrontSpeakerOn = svxConfig.OtherAllowCovertModeWithFrontSpeakerAudio
                };
                // A true BatteryMismatch gives Warn and a false one gives Allow.
                result.SystemInfo.BatteryPolicy = svxConfig.BatteryMismatch
                    ? SvxSystemInfo.BatteryNotificationPolicy.Warn
                    : SvxSystemInfo.BatteryNotificationPolicy.Allow;

                // Uses the map registered below, which builds the microphone and privacy settings
                // and then applies the common recording helper.
                result.RecordingProperties = ctx.Mapper.Map<SvxRecordingProperties>(svxConfig);
                // This replaces any PeerAssistedRecording that the recording map produced.
                result.RecordingProperties.PeerAssistedRecording = new RecordingProperties.PeerAssistedRecordingSettings
                {
                    AdvertisementPolicy = new RecordingProperties.PeerAssistedRecordingSettings.AdvertisementPolicySettings
                    {
                        Enable = svxConfig.ParEnabled,
                        AdvertiseMax = $"{svxConfig.ParBeaconTimeoutMs / 1000}s",
                        UndockDelay = $"{svxConfig.ParUndockDelayMs / 1000}s"
                    },
                    EventPolicy = new RecordingProperties.PeerAssistedRecordingSettings.EventPolicySettings
                    {
                        Enable = svxConfig.ParEnabled,
                        DetectionThreshold = 1,
                        MinRssi = svxConfig.ParSensitivityRangeRssi
                    },
                    Guid = src.BasestationGuid,
                    PARVersion = 2,
                    GroupKey = Guid.TryParse(_generalSettings.ParGroupKey, out var guid) ? guid : Guid.Empty,
                    IdentityToken = src.IdentityToken,
                    TimeWindow = "240s"
                };
                // Only three working modes are mapped. Any other value throws, so a new enum
                // member needs a case here.
                result.SystemInfo.WorkingMode = svxConfig.WorkingMode switch
                {
                    DeviceProfileSvxConfig.DeviceProfileSvxWorkingMode.APX_VIDEO_RSP => "Connected",
                    DeviceProfileSvxConfig.DeviceProfileSvxWorkingMode.BODY_CAMERA_ONLY => "CameraOnly",
                    DeviceProfileSvxConfig.DeviceProfileSvxWorkingMode.APX_RSP_ONLY => "RsmOnly",
                    _ => throw new ArgumentOutOfRangeException()
                };

                // Uses MapOfficers, so the result is an empty array when no operator is set, or a
                // single officer otherwise.
                result.OfficerList = ctx.Mapper.Map<Officer[]>(src);

                result.OverrideDirectives = ctx.Mapper.Map<IList<XmlOverrideDirective>>(src.DeviceProfile.Configuration.JsonOverrides);
                // The existing DepartmentInfo must be non-null here, or these reads throw. Its
                // name, id, tags and assignment are copied into a new object that adds the SVX
                // buttons, which may be null.
                result.DepartmentInfo = new SvxDepartmentInfo
                {
                    Name = result.DepartmentInfo.Name,
                    DepartmentId = result.DepartmentInfo.DepartmentId,
                    EventTagsList = result.DepartmentInfo.EventTagsList,
                    AssignmentInfo = result.DepartmentInfo.AssignmentInfo,
                    Buttons = ctx.Mapper.Map<SvxButtons>(svxConfig)
                };
                // Set after the network configuration is built, so this value replaces any
                // authentication the common network helper left there.
                result.NetworkConfiguration.BackendServerAuthentication =
                    ctx.Mapper.Map<BackendServerAuthentication>(src.CertificateSecurityConfig);
                return result;
            });

            CreateMap<DeviceProfileSvxConfig, SvxRecordingProperties>().ConstructUsing((src, ctx) => MapSvxRecordingProperties(ctx, src));
            CreateMap<DeviceConfig.DeviceConfig, Officer[]>().ConstructUsing(MapOfficers);
            // Preferences is built in the constructor. Ignoring the member stops AutoMapper's
            // convention mapping from overwriting it afterwards.
            CreateMap<OfficerDetails, Officer>()
                .ForMember(dest => dest.Preferences, opt => opt.Ignore())
                .ConstructUsing((src, ctx) =>
                {
                    var output = new Officer
                    {
                        Guid = src.Id,
                        CurrentOfficer = true,
                        Preferences = ctx.Mapper.Map<OfficerPrefsBwcConfig>(src.BwcPreferences)
                    };

                    return output;
                });
            CreateMap<DeviceProfileSvxConfig, SvxButtons>().ConstructUsing((src, _) =>
            {
                // Without a buttons configuration the map yields null. The profile allows null
                // destination values, so Buttons stays null.
                if (src.ProgrammableButtonsConfiguration == null)
                {
                    return null;
                }

                return new SvxButtons
                {
                    LongPressDuration = (int)(src.ProgrammableButtonsConfiguration.LongPressDuration * 1000),
                    ProgrammableButtonsList = MapProgrammableButtons(src.ProgrammableButtonsConfiguration)
                };
            });
        }

        /// <summary>
        /// Builds the officer list from the operator, adding network settings from the common
        /// helper and SVX alert and LED preferences.
        /// </summary>
        private static Officer[] MapOfficers(DeviceConfig.DeviceConfig src, ResolutionContext ctx)
        {
            if (src.Operator == null)
            {
                return Array.Empty<Officer>();
            }

            var svxConfig = src.DeviceProfile.Configuration.SVX;

            var result = ctx.Mapper.Map<Officer>(src.Operator);

            var officerNetwork = new OfficerNetwork();
            BwcCommonConfigMappingProfileHelper.UpdateCommonOfficerNetworkProperties(officerNetwork, svxConfig);
            result.Network = officerNetwork;

            // Mapping null BwcPreferences can leave Preferences null, so an empty object is
            // created before fields are set on it.
            result.Preferences ??= new OfficerPrefsBwcConfig();
            // The alert type is replaced as a whole. TONES maps to SingleChime and VOICE to
            // DoubleChime, and any unlisted value falls back to Off.
            result.Preferences.ExtendedAlertType = new BwcPrefsConfigExtendedAlertType
            {
                Sound = svxConfig.SoundForAlertNotifications switch
                {
                    DeviceProfileSvxConfig.DeviceProfileSvxSoundAlertNotification.NONE => BwcPrefsSoundAlertType.Off,
                    DeviceProfileSvxConfig.DeviceProfileSvxSoundAlertNotification.TONES => BwcPrefsSoundAlertType.SingleChime,
                    DeviceProfileSvxConfig.DeviceProfileSvxSoundAlertNotification.VOICE => BwcPrefsSoundAlertType.DoubleChime,
                    _ => BwcPrefsSoundAlertType.Off
                },
                LEDs = svxConfig.EnableLedForAlert,
                Vibe = svxConfig.EnableVibrate
            };
            // Unlike the alert type, existing LED settings are kept and only these two fields are
            // overwritten.
            result.Preferences.LedSettings ??= new BwcPrefsConfigLedSettings();
            result.Preferences.LedSettings.AutoAdjust = svxConfig.AutoReduceBrightness;
            // MEDIUM maps to Standard, and any unlisted brightness falls back to Low.
            result.Preferences.LedSettings.LedBrightness = svxConfig.LedBrightness switch
            {
                DeviceProfileSvxConfig.DeviceProfileSvxLedBrightness.HIGH => BwcPrefsLevel.High,
                DeviceProfileSvxConfig.DeviceProfileSvxLedBrightness.MEDIUM => BwcPrefsLevel.Standard,
                DeviceProfileSvxConfig.DeviceProfileSvxLedBrightness.LOW => BwcPrefsLevel.Low,
                _ => BwcPrefsLevel.Low
            };

            return new[] { result };
        }

        /// <summary>
        /// Builds the audio and privacy settings with unit-suffixed strings, then passes the result
        /// to the common helper for the shared recording fields.
        /// </summary>
        private static SvxRecordingProperties MapSvxRecordingProperties(ResolutionContext ctx, DeviceProfileSvxConfig src)
        {
            var result = new SvxRecordingProperties
            {
                AudioRecordingSettings = new BwcCommonAudioSettings
                {
                    MicrophoneSettings = new BwcCommonMicrophoneSettings
                    {
                        PrimaryMicMode = ctx.Mapper.Map<PrimaryMicMode>(src.PrimaryMicMode),
                        AllowPrimaryMicMute = src.DeviceAllowMomentaryMute,
                        AllowPrimaryMicContinuousMute = src.DevicePriCtrlAllowContinuousMute,
                        MaxPrimaryMicContinuousMute = $"{src.MaxMicContinuousMute}min",
                        PrimaryMicContinuousMutePeriodicAlert = $"{src.MutePeriodicAlert}s"
                    }
                },
                PrivacyMode = new PrivacyMode()
                {
                    Allow = src.DevicePriCtrlAllowPrivacyMode,
                    MaxDuration = DeviceConfigMappingProfileHelper.FormatDuration(src.RecPrivacyModeDurationLimit, "min"),
                    PeriodicAlert = DeviceConfigMappingProfileHelper.FormatDuration(src.RecAlertWhenPrivacyModeInUse, "min")
                }
            };

            // This runs last, so the helper sees the audio and privacy settings already in place.
            BwcCommonConfigMappingProfileHelper.UpdateCommonRecordingProperties(src, ctx, result);
            return result;
        }

        private static SvxEnableRecordingIndicationInCovertSettings GetEnableRecordingIndicationInCovert(DeviceProfileSvxConfig svx)
        {
            // A true EnableRecordingLed gives a Red indicator and a false one gives Off.
            return new SvxEnableRecordingIndicationInCovertSettings
            {
                LED = svx.EnableRecordingLed
                    ? SvxEnableRecordingIndicationInCovertSettings.SvxLedIndicator.Red
                    : SvxEnableRecordingIndicationInCovertSettings.SvxLedIndicator.Off
            };
        }

        private static SvxProgrammableButton[] MapProgrammableButtons(DeviceProfileSvxConfig.Buttons buttonsConfig)
        {
            // A null configuration or a null list both give an empty array, so callers never get a
            // null list.
            if (buttonsConfig?.ProgrammableButtonsList == null)
            {
                return Array.Empty<SvxProgrammableButton>();
            }

            // Buttons without an operation mode are dropped; any name outside the four listed
            // throws.
            var buttons = buttonsConfig.ProgrammableButtonsList
                .Where(button => button.OperationMode != null)
                .Select(button =>
                {
                    var programmableButton = new SvxProgrammableButton
                    {
                        Name = button.Name switch
                        {
                            DeviceProfileSvxConfig.ProgrammableButtonName.E_BUTTON => "EButton",
                            DeviceProfileSvxConfig.ProgrammableButtonName.ONE_DOT_BUTTON => "OneDot",
                            DeviceProfileSvxConfig.ProgrammableButtonName.TWO_DOTS_BUTTON => "TwoDots",
                            DeviceProfileSvxConfig.ProgrammableButtonName.THREE_DOTS_BUTTON => "ThreeDots",
                            _ => throw new ArgumentOutOfRangeException()
                        },
                        ShortPressFunction = MapProgrammableButtonFunction(button.ShortPressFunction),
                        LongPressFunction = MapProgrammableButtonFunction(button.LongPressFunction)
                    };

                    return programmableButton;
                });
            // ToArray runs the projection right away, so an unknown button name throws inside this
            // mapping call and not later during serialization.
            return buttons.ToArray();
        }

        private static string MapProgrammableButtonFunction(DeviceProfileSvxConfig.ProgrammableButtonFunction function)
        {
            // Several names differ from the enum: NONE becomes "None", RECORDING becomes
            // "Recording", and PRIVACY becomes "PrivacyMode". Unknown functions throw.
            return function switch
            {
                DeviceProfileSvxConfig.ProgrammableButtonFunction.NONE => "None",
                DeviceProfileSvxConfig.ProgrammableButtonFunction.MUTE => "Mute",
                DeviceProfileSvxConfig.ProgrammableButtonFunction.COVERT => "Covert",
                DeviceProfileSvxConfig.ProgrammableButtonFunction.RECORDING => "Recording",
                DeviceProfileSvxConfig.ProgrammableButtonFunction.PRIVACY => "PrivacyMode",
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private static BwcCommonNetworkConfiguration CreateNetworkConfiguration(DeviceConfig.DeviceConfig src, ResolutionContext ctx)
        {
            // A direct cast, so network settings of any other type throw InvalidCastException.
            var settings = (BwcCommonNetworkSettings) src.NetworkSettings;
            var svxConfig = src.DeviceProfile.Configuration.SVX;

            var result = new BwcCommonNetworkConfiguration();
            BwcCommonConfigMappingProfileHelper.UpdateCommonNetworkProperties(result, svxConfig, ctx.Mapper, settings, src.CertificateSecurityConfig);
            return result;
        }
    }
}
