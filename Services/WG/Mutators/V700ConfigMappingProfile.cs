/*
 * Builds a V700 bodyworn camera configuration from a generic DeviceConfig using AutoMapper. The
 * top-level map first builds the network section in CreateNetworkConfiguration, then lets the
 * shared DeviceConfigMappingProfileHelper fill the common parts, then overlays V700-specific
 * system info, recording properties, officer list, override directives and backend authentication.
 * Those pieces come from nested maps called through ctx.Mapper, so the maps in Init must be
 * registered in the same mapper configuration. Every step reads the profile at
 * DeviceProfile.Configuration.V700, which must be non-null or the mapping throws.
 */
using System;
using AutoMapper;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.DeviceConfig.Bodyworn;
using Minotor.Boundary.DeviceConfig.Bodyworn.V700;
using Minotor.Boundary.Domain.WG.Configuration;
using Minotor.Boundary.Domain.WG.Configuration.Bodyworn;
using Minotor.Boundary.Domain.WG.Configuration.Bodyworn.V700;

namespace Minotor.Boundary.Services.WG.Mutators;

public class V700ConfigMappingProfile : Profile
{
    public V700ConfigMappingProfile ()
    {
        // A null source collection maps to null instead of an empty collection.
        AllowNullCollections = true;
        // Null source values stay null in the destination instead of being replaced by default
        // objects.
        AllowNullDestinationValues = true;

        Init ();
    }

    private void Init ()
    {
        CreateMap<DeviceConfig.DeviceConfig, V700Configuration> ()
            .ConstructUsing((src, ctx) =>
            {
                DeviceProfileV700Config sourceProfile = src.DeviceProfile.Configuration.V700;

                var config = new V700Configuration
                             {
                                 NetworkConfiguration = CreateNetworkConfiguration (src, ctx)
                             };

                // Runs before the V700-specific assignments below, so where both set the same
                // member, the assignments below win.
                DeviceConfigMappingProfileHelper.Update (config, src, ctx.Mapper);

                // The helper may leave SystemInfo null; it is created here so the next two lines
                // have an object to write into.
                config.SystemInfo ??= new V700SystemInfo ();
                config.SystemInfo.SmartPhoneSettings = ctx.Mapper.Map<SmartPhoneSettings> (sourceProfile);
                config.SystemInfo.Gps.ForceOff = sourceProfile.GpsForceOff;

                config.RecordingProperties = ctx.Mapper.Map<V700RecordingProperties> (sourceProfile);
                // Uses the DeviceConfig to V700Officer[] map below, which yields zero or one
                // officer.
                config.OfficerList = ctx.Mapper.Map<V700Officer[]> (src);
                config.OverrideDirectives = ctx.Mapper.Map<System.Collections.Generic.IList<Domain.XmlOverrideDirective>> (src.DeviceProfile.Configuration.JsonOverrides);
                // Assigned last, after the helper has run, so this authentication value is the one
                // kept.
                config.NetworkConfiguration.BackendServerAuthentication = ctx.Mapper.Map<BackendServerAuthentication> (src.CertificateSecurityConfig);

                return config;
            });

        CreateMap<DeviceProfileV700Config, V700RecordingProperties> ()
            .ConstructUsing((src, ctx) =>
            {
                // The mute limits become strings with a unit suffix; for example,
                // MaxMicContinuousMute 5 gives "5min" and MutePeriodicAlert 30 gives "30s".
                var recProps = new V700RecordingProperties
                               {
                                   AutoStartStopTriggers = new V700AutoStartStopTriggerSettings
                                                           {
                                                               GroupMemberStart = src.GroupMemberStart,
                                                               GroupMemberStop = src.GroupMemberStop,
                                                           },
                                   AllowManualStop = src.AllowManualStop,

                                   AudioRecordingSettings = new BwcCommonAudioSettings
                                                            {
                                                                MicrophoneSettings = new BwcCommonMicrophoneSettings
                                                                                     {
                                                                                         PrimaryMicMode = ctx.Mapper.Map<Minotor.Boundary.Domain.WG.Configuration.Bodyworn.PrimaryMicMode> (src.PrimaryMicMode),
                                                                                         AllowPrimaryMicMute = src.AllowPrimaryMicMute,
                                                                                         AllowPrimaryMicContinuousMute = src.AllowPrimaryMicContinuousMute,
                                                                                         MaxPrimaryMicContinuousMute = $"{src.MaxMicContinuousMute}min",
                                                                                         PrimaryMicContinuousMutePeriodicAlert = $"{src.MutePeriodicAlert}s",
                                                                                     },
                                                            },
                               };

                // Called after the initializer, so the common helper can add to or overwrite what
                // was set above.
                BwcCommonConfigMappingProfileHelper.UpdateCommonRecordingProperties (src, ctx, recProps);

                return recProps;
            });

        CreateMap<DeviceConfig.DeviceConfig, V700Officer[]> ()
            .ConstructUsing((src, ctx) =>
            {
                // With no operator the result is an empty array rather than null, so the officer
                // list is never null from this map.
                if (src.Operator != null)
                {
                    DeviceProfileV700Config sourceProfile = src.DeviceProfile.Configuration.V700;

                    // Goes through the OfficerDetails map below, which marks the officer as
                    // current.
                    V700Officer officer = ctx.Mapper.Map<V700Officer> (src.Operator);
                    var network = new V700OfficerNetwork();
                    // Common network settings come first and the V700-only SensorsEnabled flag is
                    // added after them.
                    BwcCommonConfigMappingProfileHelper.UpdateCommonOfficerNetworkProperties (network, sourceProfile);
                    network.SensorsEnabled = sourceProfile.SensorsEnabled;
                    officer.Network = network;
                    return new[] { officer };
                }

                return Array.Empty<V700Officer> ();
            });

        // Preferences is ignored as a member because the constructor already maps it; without the
        // Ignore, AutoMapper's member mapping would run again after construction.
        CreateMap<Domain.WG.OfficerDetails, V700Officer> ()
            .ForMember (dest => dest.Preferences, opt => opt.Ignore ())
            .ConstructUsing ((src, ctx) =>
            {
                var officer = new V700Officer
                              {
                                  Guid = src.Id,
                                  CurrentOfficer = true,
                                  Preferences = ctx.Mapper.Map<OfficerPrefsBwcConfig> (src.BwcPreferences),
                              };

                return officer;
            });
    }

    private static V700NetworkConfiguration CreateNetworkConfiguration (DeviceConfig.DeviceConfig src, ResolutionContext ctx)
    {
        // A hard cast: network settings of any other type throw InvalidCastException, and a null
        // value passes through as null.
        var sourceNetwork = (BwcCommonNetworkSettings) src.NetworkSettings;
        DeviceProfileV700Config sourceProfile = src.DeviceProfile.Configuration.V700;

        var network = new V700NetworkConfiguration ();
        // Fills the shared network fields and the certificate settings before the LTE section is
        // added.
        BwcCommonConfigMappingProfileHelper.UpdateCommonNetworkProperties (network, sourceProfile, ctx.Mapper, sourceNetwork, src.CertificateSecurityConfig);

        // The location and streaming flags pick between the helper's Auto and None values. Upload
        // mode and event type are written as the enum member names produced by ToString.
        network.Lte = new LteConfiguration
                      {
                          RoamingEnable = sourceProfile.LteEnableRoaming,
                          ConnectForLocation = sourceProfile.LteEnableLocationReporting ? BwcCommonConfigMappingProfileHelper.Auto : BwcCommonConfigMappingProfileHelper.None,
                          ConnectForStreaming = sourceProfile.LteEnableStreaming ? BwcCommonConfigMappingProfileHelper.Auto : BwcCommonConfigMappingProfileHelper.None,
                          ConnectForUpload = sourceProfile.LteEnableUploadMode.ToString (),
                          EventTypesToUpload = sourceProfile.LteUploadEventType.ToString (),
                      };

        // Without a custom APN, APNs is left as this method set it, with no APN entry added.
        if (sourceProfile.UseCustomLteApnConfig)
        {
            network.Lte.APNs = new ApnsConfiguration
                               {
                                   APN = new ApnsConfiguration.ApnConfiguration
                                         {
                                             Type = BwcCommonConfigMappingProfileHelper.DefaultApnType,
                                             AccessPointName = sourceProfile.CustomLteApn,
                                             AuthenticationType = sourceProfile.CustomLteAuthType switch
                                                                  {
                                                                      DeviceProfileV700Config.DeviceProfileLteAuthType.None => "NONE",
                                                                      DeviceProfileV700Config.DeviceProfileLteAuthType.CHAP => "CHAP",
                                                                      DeviceProfileV700Config.DeviceProfileLteAuthType.PAP  => "PAP",
                                                                      _                                                     => throw new ArgumentOutOfRangeException (),
                                                                  },
                                             Username = sourceProfile.CustomLteUsername,
                                             Password = sourceProfile.CustomLtePassword,
                                         },
                               };
        }

        // Returned to the top-level map, which later sets BackendServerAuthentication on it.
        return network;
    }
}
