/*
 * Converts device-configuration vehicle settings into WG domain configuration objects, using
 * AutoMapper maps plus static helper builders. The constructor sets null-handling flags and
 * registers every map through Init, which also calls the AI and smartphone map builders. The
 * VehicleNetworkConfiguration map calls back into the mapper through the resolution context, so
 * its DVR and Ethernet parts come from sibling maps in this same profile. Enum values become fixed
 * strings, and most unknown values throw ArgumentOutOfRangeException; login mode falls back to
 * "GUI" instead. The helper class takes an IRuntimeMapper from its callers so that nested camera
 * streams are mapped by the same configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Minotor.Boundary.Serialization;

using ALPR = Minotor.Boundary.Domain.WG.Configuration.ALPR;
using AI = Minotor.Boundary.Domain.WG.Configuration.ArtificialIntelligence;
using BackseatOccupantDetection = Minotor.Boundary.Domain.WG.Configuration.BackseatOccupantDetection;
using DvrEthernetConfiguration = Minotor.Boundary.Domain.WG.Configuration.DvrEthernetConfiguration;
using EthernetConfiguration = Minotor.Boundary.Domain.WG.Configuration.EthernetConfiguration;
using Permissions = Minotor.Boundary.Domain.WG.Configuration.Permissions;
using VehicleNetworkConfiguration = Minotor.Boundary.Domain.WG.Configuration.Vehicles.VehicleNetworkConfiguration;
using VehicleRecording = Minotor.Boundary.Domain.WG.Configuration.Vehicles.Recording;

// ReSharper disable once CheckNamespace
namespace Minotor.Boundary.Services.WG.Mutators {

public class VehicleConfigMappingProfile : Profile {
	public VehicleConfigMappingProfile() {
		// With these flags, a null source collection or member stays null in the destination
		// rather than becoming an empty collection or a default object.
		AllowNullCollections = true;
		AllowNullDestinationValues = true;
		Init();
	}

	private void Init() {
		// The whole object is built by hand. Each nested part is produced by a nested Map call
		// through ctx.Mapper, so a change to the DVR or Ethernet maps below also changes this
		// result.
		CreateMap<DeviceConfig.Vehicles.VehicleNetworkSettings, VehicleNetworkConfiguration>().ConstructUsing((DeviceConfig.Vehicles.VehicleNetworkSettings src, ResolutionContext ctx) => {
			var vehicleNetConfig = new VehicleNetworkConfiguration();
			// The whole settings object is passed, not just the profile, because the DVR map needs
			// LocationEnabled and StreamingEnabled from the settings as well as the profile's
			// address fields.
			vehicleNetConfig.DvrEthernetConfiguration = ctx.Mapper.Map<DvrEthernetConfiguration>(src);
			vehicleNetConfig.EthernetConfiguration = ctx.Mapper.Map<EthernetConfiguration>(src.VehicleNetworkProfile);
			// Update receives both the assembled configuration and the source, after the two
			// nested parts are set.
			DeviceConfigMappingProfileHelper.Update(vehicleNetConfig, src);
			return vehicleNetConfig;
		});

		CreateMap<DeviceConfig.Vehicles.VehicleNetworkSettings, DvrEthernetConfiguration>().ConstructUsing((DeviceConfig.Vehicles.VehicleNetworkSettings src, ResolutionContext _) => {
			// VehicleNetworkProfile is dereferenced directly, so it must be non-null when this map
			// runs.
			var dvrEtherNet = new DvrEthernetConfiguration {
				DHCPClient = src.VehicleNetworkProfile.DhcpEnabled,
				IpAddress = src.VehicleNetworkProfile.CustomIpAddress,
				Netmask = src.VehicleNetworkProfile.CustomNetworkMask,
				Gateway = src.VehicleNetworkProfile.CustomGateway
			};
			// Each flag becomes a connection mode string. For example, LocationEnabled true gives
			// "Auto" and StreamingEnabled false gives "None".
			dvrEtherNet.ConnectForLocation = src.LocationEnabled ? "Auto" : "None";
			dvrEtherNet.ConnectForStreaming = src.StreamingEnabled ? "Auto" : "None";
			return dvrEtherNet;
		});

		// Each radio type becomes a literal string expected downstream, so the spellings must stay
		// exactly as written. An enum value outside the four listed cases throws.
		CreateMap<DeviceConfig.VehicleNetworkProfile, EthernetConfiguration>().ConstructUsing((DeviceConfig.VehicleNetworkProfile src, ResolutionContext _) => new EthernetConfiguration {
			WirelessType = src.WirelessRadioType switch {
				DeviceConfig.VehicleNetworkProfile.WirelessRadioTypeEnum.Wired => "Wired",
				DeviceConfig.VehicleNetworkProfile.WirelessRadioTypeEnum.Ubiquiti => "Ubiqiti",
				DeviceConfig.VehicleNetworkProfile.WirelessRadioTypeEnum.Generic => "Generic",
				DeviceConfig.VehicleNetworkProfile.WirelessRadioTypeEnum.Mikrotik => "MikroTik",
				_ => throw new ArgumentOutOfRangeException()
			},
			User = src.WirelessRadioUsername,
			Password = src.WirelessRadioPassword,
			DeviceIpAddress = src.WirelessRadioIpAddress
		});

		// SetRadarType is always false whatever the source holds. An unlisted review permission
		// throws, with the bad value named in the message.
		CreateMap<DeviceConfig.Vehicles.VehicleDeviceProfileBase, Permissions>().ConstructUsing((DeviceConfig.Vehicles.VehicleDeviceProfileBase src, ResolutionContext _) => new Permissions {
			SetDateTime = src.InCarCanEditDateTime,
			SetRadarType = false,
			VideoAccess = src.InCarReviewPermission switch {
				DeviceConfig.Enums.ReviewPermission.All => "all",
				DeviceConfig.Enums.ReviewPermission.None => "none",
				DeviceConfig.Enums.ReviewPermission.SinceLogin => "sinceLogin",
				_ => throw new ArgumentOutOfRangeException($"Invalid InCarReviewPermission: {src.InCarReviewPermission}")
			}
		});

		// Unlike the other switches, an unlisted login mode does not throw. LocalGui maps to
		// "GUI", Rfid to "RFID" and Card to "All", and any other value falls back to "GUI".
		CreateMap<DeviceConfig.Vehicles.VehicleDeviceProfileBase, Domain.WG.Configuration.LoginLogoutProperties>().ConstructUsing((DeviceConfig.Vehicles.VehicleDeviceProfileBase src, ResolutionContext _) => new Domain.WG.Configuration.LoginLogoutProperties {
			AutoLogoutOfficerOnShutdown = src.AutoLogoutOnShutdown,
			LoginMethod = new Domain.WG.Configuration.LoginMethod {
				Method = src.LoginMode switch {
					DeviceConfig.Enums.DeviceProfileWGLoginMode.LocalGui => "GUI",
					DeviceConfig.Enums.DeviceProfileWGLoginMode.Rfid => "RFID",
					DeviceConfig.Enums.DeviceProfileWGLoginMode.Card => "All",
					_ => "GUI"
				}
			}
		});
		
		CreateArtificialIntelligenceMap();
		CreateSmartPhoneSettingsMap();
	}
	
	private void CreateArtificialIntelligenceMap()
	{
		// AllowUserOverride is the inverse of the source flag: AiPreventUserOverride true gives
		// false. An unlisted ShowPlateDetections value throws with nameof(src) as the parameter
		// name.
		CreateMap<DeviceConfig.Vehicles.VehicleDeviceProfileBase, AI>().ConstructUsing((DeviceConfig.Vehicles.VehicleDeviceProfileBase src, ResolutionContext _) => new AI {
			Enabled = src.AiEnabled,
			ALPR = new ALPR {
				Enabled = src.AiAlprEnabled,
				DisplayALPRBoundingBoxes = src.AiShowPlateDetections switch {
					DeviceConfig.Enums.ShowPlateDetections.ShowDetections => "alwaysOn",
					DeviceConfig.Enums.ShowPlateDetections.HideDetections => "alwaysOff",
					DeviceConfig.Enums.ShowPlateDetections.UserOption => "allowOnOff",
					_ => throw new ArgumentOutOfRangeException(nameof(src), $"Unexpected ShowPlateDetections value: {src.AiShowPlateDetections}")
				}
			},
			BackseatOccupantDetection = new BackseatOccupantDetection {
				CabinCameraAutoOn = src.AiBackseatDetectionEnabled ? "on" : "off",
				AllowUserOverride = !src.AiPreventUserOverride
			}
		});
	}

	private void CreateSmartPhoneSettingsMap()
	{
		// This map uses ForMember instead of ConstructUsing, so members not configured here are
		// still filled by AutoMapper's name matching. IsVehicle is set to true for every source.
		CreateMap<DeviceConfig.Vehicles.VehicleDeviceProfileBase, Domain.WG.Configuration.SmartPhoneSettings>()
			.ForMember(dest => dest.MobileSecurityEnabled,
				opt => opt.MapFrom(src => src.SCMobileSecurityEnabled))
			.ForMember(dest => dest.IsVehicle,
				opt => opt.MapFrom(_ => true))
			.ForMember(dest => dest.SCUserPassword,
				opt =>
				{
					// The four-argument MapFrom overload supplies the resolution context, which is
					// passed to SelectPasswordField together with both the old and V2 password
					// fields.
					opt.MapFrom((src, dest, _, ctx) => DeviceConfig.Helpers.PasswordFieldSelector.SelectPasswordField(ctx, src.SCUserPassword, src.SCUserPasswordV2));
				});
	}
}

internal static class VehicleConfigMappingProfileHelper {

	/// <summary>
	/// Each mic source becomes one microphone entry, and ToArray runs the projection immediately,
	/// so an unlisted recording mode throws here. An empty sequence gives an empty array.
	/// CustomMicName falls back to DefaultCustomName only when the mic's own name is null.
	/// </summary>
	internal static VehicleRecording.VehicleAudioSettings CreateVehicleAudioSettings(IEnumerable<Helpers.MicSource> micSrcs) {
		return new VehicleRecording.VehicleAudioSettings {
			Microphones = micSrcs.Select(ms => new VehicleRecording.VehicleMicrophone {
				Name = ms.Name,
				Mode = ms.Mic.Recording switch {
					DeviceConfig.Enums.MicRecording.On => "on",
					DeviceConfig.Enums.MicRecording.EventOnly => "eventOnly",
					DeviceConfig.Enums.MicRecording.Off => "off",
					_ => throw new ArgumentOutOfRangeException()
				},
				AllowMicMute = ms.Mic.CanMute,
				ActivateMicOnRecord = ms.Mic.UnmuteOnRecording,
				CustomMicName = ms.Mic.CustomMicName ?? ms.DefaultCustomName
			}).ToArray()
		};
	}
	
	internal static Domain.WG.Configuration.Recording.RecordingProperties.CameraSettings CreateCameraSettings(DeviceConfig.Vehicles.VehicleDeviceProfileBase src)
	{
		// Each camera setting and watermark flag is a direct copy from the profile.
		return new Domain.WG.Configuration.Recording.RecordingProperties.CameraSettings {
			LensDistortionCorrection = src.CameraLensDistortionCorrection,
			SyririoLogo = src.WatermarkShowCompanyLogo,
			TimeStampWatermark = src.WatermarkShowTimeStamp,
			DeviceIdWatermark = src.WatermarkShowDeviceId
		};
	}
	
	/// <summary>
	/// The camera name comes from the dictionary key, while the settings come from camera, which is
	/// passed separately. A null UserPermissions maps to a null SelectPermissions, but an unknown
	/// value throws.
	/// </summary>
	internal static Domain.WG.Configuration.Recording.RecordingProperties.Camera CreateCamera(KeyValuePair<string, DeviceConfig.DeviceProfileWGConfig.Camera> entry, DeviceConfig.DeviceProfileWGConfig.Camera camera, IRuntimeMapper mapper)
	{
		// SelectPermissions uses the same table as CreateIpCamera, so the two switches must change
		// together. The primary stream is converted with the caller's runtime mapper.
		return new Domain.WG.Configuration.Recording.RecordingProperties.Camera {
			Name = entry.Key,
			SelectPermissions = camera.UserPermissions switch {
				DeviceConfig.DeviceProfileWGConfig.CameraUserPermissions.On => "ForceOn",
				DeviceConfig.DeviceProfileWGConfig.CameraUserPermissions.OnOff => "AllowOnOrOff",
				DeviceConfig.DeviceProfileWGConfig.CameraUserPermissions.OnBackground => "AllowOnOrBackground",
				DeviceConfig.DeviceProfileWGConfig.CameraUserPermissions.OnOffBackground => "AllowOnOrBackgroundOrOff",
				DeviceConfig.DeviceProfileWGConfig.CameraUserPermissions.ForceBackground => "ForceBackground",
				null => null,
				_ => throw new ArgumentOutOfRangeException()
			},
			PrimaryStream = mapper.Map<Domain.WG.Configuration.Recording.RecordingProperties.CameraStream>(camera.Primary)
		};
	}
	
	internal static Domain.WG.Configuration.Recording.AutoStartStopTriggerWithAutoStop MakeAutoStartStopTriggerWithAutoStop(bool enabled, int delay, bool autoStop) {
		// The integer delay is turned into a duration string with unit "s". Value carries whether
		// the trigger is enabled, and Stop carries whether it also stops recording automatically.
		return new Domain.WG.Configuration.Recording.AutoStartStopTriggerWithAutoStop {
			Delay = DeviceConfigMappingProfileHelper.FormatDuration(delay, "s"),
			Stop = autoStop,
			Value = enabled
		};
	}

	internal static string GetRfidProperties(IJsonSerializer jsonSerializer, DeviceConfig.Enums.DeviceProfileWGLoginMode? deviceProfileWGLoginMode, Domain.RfidReaderConfig rfidConfig)
	{
		// JSON is produced only for Rfid or Card with a non-null reader config. LocalGui, a null
		// mode and any other value yield an empty string. For example, Card with a null rfidConfig
		// gives "".
		return deviceProfileWGLoginMode switch
		{
			DeviceConfig.Enums.DeviceProfileWGLoginMode.LocalGui => string.Empty,
			DeviceConfig.Enums.DeviceProfileWGLoginMode.Rfid or DeviceConfig.Enums.DeviceProfileWGLoginMode.Card =>
				rfidConfig != null ? jsonSerializer.Serialize(rfidConfig) : string.Empty,
			_ => string.Empty
		};
	}
	
	internal static Domain.WG.Configuration.Recording.RecordingProperties.IpCamera CreateIpCamera(DeviceConfig.IpCamera networkProfileIpCamera, DeviceConfig.DeviceProfileWGConfig.IpCamera deviceProfileIpCamera, IRuntimeMapper mapper) {
		
		// Only the device-profile camera is checked here. The network-profile camera is read in
		// the next statement, so it must also be non-null.
		if(deviceProfileIpCamera == null)
			throw new ArgumentNullException(nameof(deviceProfileIpCamera));
		
		// Address, credentials and stream endpoint come from the network profile, while
		// permissions and the primary stream come from the device profile. The name is built from
		// the ordinal, so OrdinalNumber 2 gives "ip2". Type is always "pelco" and the connection
		// type is always "rtsp".
		return new Domain.WG.Configuration.Recording.RecordingProperties.IpCamera {
			Name = $"ip{networkProfileIpCamera.OrdinalNumber}",
			Type = "pelco",
			SelectPermissions = deviceProfileIpCamera.UserPermissions switch {
				DeviceConfig.DeviceProfileWGConfig.CameraUserPermissions.On => "ForceOn",
				DeviceConfig.DeviceProfileWGConfig.CameraUserPermissions.OnOff => "AllowOnOrOff",
				DeviceConfig.DeviceProfileWGConfig.CameraUserPermissions.OnBackground => "AllowOnOrBackground",
				DeviceConfig.DeviceProfileWGConfig.CameraUserPermissions.OnOffBackground => "AllowOnOrBackgroundOrOff",
				DeviceConfig.DeviceProfileWGConfig.CameraUserPermissions.ForceBackground => "ForceBackground",
				null => null,
				_ => throw new ArgumentOutOfRangeException()
			},
			PrimaryStream = mapper.Map<Domain.WG.Configuration.Recording.RecordingProperties.CameraStream>(deviceProfileIpCamera.Primary),
			DeviceIpAddress = networkProfileIpCamera.IpAddress,
			User = networkProfileIpCamera.Username,
			Password = networkProfileIpCamera.Password,
			Connection = new Domain.WG.Configuration.Recording.RecordingProperties.Connection {
				Type = "rtsp",
				StreamPort = networkProfileIpCamera.StreamPort,
				StreamURI = networkProfileIpCamera.StreamUri
			}
		};
	}
}
}
