/*
 * Registers AutoMapper maps that turn body-worn camera profile data into domain configuration
 * types: hotspots, microphone mode, video and camera settings, smartphone control settings and
 * preference objects. The constructor sets null handling before Init registers the maps, so it
 * applies to all of them. The video map builds its result by hand and calls the mapper for camera
 * streams, so CameraStream maps must exist in the same configuration.
 */
using System;
using AutoMapper;
using Minotor.Boundary.Domain.WG.Configuration;
using Minotor.Boundary.Domain.WG.Configuration.Bodyworn;
using Minotor.Boundary.Domain.WG.Configuration.Recording;
using static Minotor.Boundary.Domain.WG.Configuration.Recording.RecordingProperties;
using DomainInternalConfig = Minotor.Boundary.Domain.WG.Configuration;
using DeviceConfigEnums = Minotor.Boundary.DeviceConfig.Enums;
using DeviceConfigHelpers = Minotor.Boundary.DeviceConfig.Helpers;

namespace Minotor.Boundary.Services.WG.Mutators
{
    public class BwcCommonConfigMappingProfile : Profile
    {
        public BwcCommonConfigMappingProfile()
        {
            // With both options on, null source collections and values stay null in the
            // destination instead of becoming empty collections or new objects.
            AllowNullCollections = true;
            AllowNullDestinationValues = true;
            Init();
        }

        private void Init()
        {
			//MAPPING FOR OTHER PROPERTIES--------------------
			CreateMap<DeviceConfig.WifiHotspot, WiFiHotspot>()
                .ForMember(dest => dest.FriendlyName, opt => opt.MapFrom(src => src.SSID));

			// Client maps to Activist; any value outside the three listed throws
			// ArgumentOutOfRangeException instead of falling through to a default.
			CreateMap<DeviceConfigEnums.MicRecording, PrimaryMicMode>().ConvertUsing((src, _) => src switch
			{
				DeviceConfigEnums.MicRecording.Both => PrimaryMicMode.Both,
				DeviceConfigEnums.MicRecording.Client => PrimaryMicMode.Activist,
				DeviceConfigEnums.MicRecording.Officer => PrimaryMicMode.Officer,
				_ => throw new ArgumentOutOfRangeException(nameof(src), $"Invalid {nameof(DeviceConfigEnums.MicRecording)}: {src}"),
			});

			CreateMap<DeviceConfig.Bodyworn.BwcCommonProfileConfig, VideoSettings>()
				.ConstructUsing((src, ctx) =>
				{
					// HDR always starts false here; UpdateCommonRecordingProperties later
					// overwrites it with the profile's EnableHdr.
					var videoSettings = new VideoSettings()
					{
						CameraSettings = new CameraSettings
						{
							EnableHdr = false,
							LensDistortionCorrection = src.CameraLensDistortionCorrection,
							SyririoLogo = src.WatermarkShowCompanyLogo,
							TimeStampWatermark = src.WatermarkShowTimeStamp,
							DeviceIdWatermark = src.WatermarkShowDeviceId,
						}
					};

					// Without a front camera, Cameras keeps whatever VideoSettings gives it; with
					// one, the result holds a single camera named front whose streams go through
					// ctx.Mapper so the CameraStream maps apply.
					if (src.CameraFront != null)
					{
						videoSettings.Cameras = new[]
						{
							new Camera
							{
								Name = "front",
								PrimaryStream = ctx.Mapper.Map<CameraStream>(src.CameraFront.Primary),
								SecondaryStream = ctx.Mapper.Map<CameraStream>(src.CameraFront.Secondary),
							}
						};
					}

					return videoSettings;
				});

			// Each password is chosen by PasswordFieldSelector from the original and V2 source
			// fields, with the resolution context passed along; the two security flags only change
			// name.
			CreateMap<DeviceConfig.Bodyworn.BwcCommonProfileConfig, SmartPhoneSettings>()
				.ForMember(dest => dest.SecurityEnabled, opt => opt.MapFrom(src => src.SCSecurityEnabled))
				.ForMember(dest => dest.MobileSecurityEnabled, opt => opt.MapFrom(src => src.SCMobileSecurityEnabled))
				.ForMember(dest => dest.SCAdminPassword, opt => opt.MapFrom((src, dest, _, ctx) => DeviceConfigHelpers.PasswordFieldSelector.SelectPasswordField(ctx, src.SCAdminPassword, src.SCAdminPasswordV2)))
				.ForMember(dest => dest.SCMobileAdminPassword, opt => opt.MapFrom((src, dest, _, ctx) => DeviceConfigHelpers.PasswordFieldSelector.SelectPasswordField(ctx, src.SCMobileAdminPassword, src.SCMobileAdminPasswordV2)));

			// These preference maps rely on name matching alone, so members are copied only where
			// names line up.
			CreateMap<Domain.WG.OfficerPrefsBwc, OfficerPrefsBwcConfig>();
			CreateMap<Domain.WG.BwcPrefsAudioSettings, DomainInternalConfig.BwcPrefsConfigAudioSettings>();
			CreateMap<Domain.WG.BwcPrefsBtSettings, DomainInternalConfig.BwcPrefsConfigBtSettings>();
			CreateMap<Domain.WG.BwcPrefsBtPairingInfo, DomainInternalConfig.BwcPrefsConfigBtPairingInfo>();
			CreateMap<Domain.WG.BwcPrefsBtDevice, DomainInternalConfig.BwcPrefsConfigBtDevice>();
			CreateMap<Domain.WG.BwcPrefsLedSettings, DomainInternalConfig.BwcPrefsConfigLedSettings>();
			CreateMap<Domain.WG.BwcPrefsDisplaySettings, DomainInternalConfig.BwcPrefsConfigDisplaySettings>();
			CreateMap<Domain.WG.BwcPrefsTurretSettings, DomainInternalConfig.BwcPrefsConfigTurretSettings>();
            CreateMap<Domain.WG.BwcPrefsSensorSettings, DomainInternalConfig.BwcPrefsConfigSensorSettings>();
		}
	}
}
