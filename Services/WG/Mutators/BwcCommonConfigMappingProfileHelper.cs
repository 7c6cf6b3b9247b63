/*
 * Fills the network, officer network and recording parts of a body-worn camera domain
 * configuration from a device profile and its network settings. Each method changes the object it
 * is given in place and returns nothing. The recording method relies on the VideoSettings map from
 * the mapping profile and on DeviceConfigMappingProfileHelper, and the order of its steps decides
 * which values win.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DomainInternalConfig = Minotor.Boundary.Domain.WG.Configuration;

namespace Minotor.Boundary.Services.WG.Mutators
{
    internal static class BwcCommonConfigMappingProfileHelper
	{
		internal const string Auto = "Auto";
		internal const string None = "None";
		internal const string DefaultApnType = "Internet";
		private const int DefaultMaxEventTime = 0;

		/// <summary>
		/// Backend server and DNS come from the network settings, the Wi-Fi options from the
		/// profile. The caller sets BackendServerAuthentication again afterwards.
		/// </summary>
		internal static void UpdateCommonNetworkProperties(DomainInternalConfig.Bodyworn.BwcCommonNetworkConfiguration network, DeviceConfig.Bodyworn.BwcCommonProfileConfig profile, IRuntimeMapper mapper, DeviceConfig.Bodyworn.BwcCommonNetworkSettings settings, DeviceConfig.CertificateSecurityConfig certificateSecurityConfig)
		{
			// Runs first, so the Wi-Fi, hotspot and authentication assignments below replace
			// anything this call sets on those members.
			DeviceConfigMappingProfileHelper.Update(network, settings);

			network.EnableWiFiDownload = settings.EnableWiFiDownload;
			// Each flag becomes Auto when true and None when false; the other two fields take the
			// ToString text of the profile values.
			network.WiFi = new DomainInternalConfig.Bodyworn.BwcCommonWiFiConfiguration
			{
				ConnectForLocation = profile.WifiEnableLocationReporting ? Auto : None,
				ConnectForStreaming = profile.WifiEnableStreaming ? Auto : None,
				ConnectForUpload = profile.WifiEnableUploadMode.ToString(),
				EventTypesToUpload = profile.WifiUploadEventType.ToString(),
			};
			network.WiFiHotspots = new DomainInternalConfig.WiFiHotspotsConfiguration
			{
				Hotspots = (settings.WiFiHotspots ?? new List<DeviceConfig.WifiHotspot>())
					.Select(x => mapper.Map<DomainInternalConfig.WiFiHotspot>(x))
					.ToArray()
			};
			network.BackendServerAuthentication = mapper.Map<DomainInternalConfig.BackendServerAuthentication>(certificateSecurityConfig);
		}

		internal static void UpdateCommonOfficerNetworkProperties(DomainInternalConfig.OfficerNetwork officerNetwork, DeviceConfig.Bodyworn.BwcCommonProfileConfig profile)
		{
			officerNetwork.SmartControlEnabled = profile.SmartControlEnabled;
			officerNetwork.RadioCollaboration = profile.APXRadioIntegration;
		}

		internal static void UpdateCommonRecordingProperties(DeviceConfig.Bodyworn.BwcCommonProfileConfig src, ResolutionContext ctx, DomainInternalConfig.Bodyworn.BwcCommonRecordingProperties dest)
		{
			dest.RecordStartConfirmation = src.CameraStartConfirmation;
			// Hold times become a seconds string, so 3 turns into 3s.
			dest.StartRecordButtonHoldTime = $"{src.CameraStartButtonHoldSecs}s";
			dest.StopRecordButtonHoldTime = $"{src.CameraStopButtonHoldSecs}s";

			dest.VideoRecordingSettings = ctx.Mapper.Map<DomainInternalConfig.Recording.RecordingProperties.VideoSettings>(src);

			// MaxEventTime ignores the profile and is always formatted from the constant zero.
			dest.Events = new DomainInternalConfig.Recording.RecordingProperties.EventSettings
			{
				PreEvent = DeviceConfigMappingProfileHelper.FormatDuration(src.PreEventRecording, "s"),
				PeriodicAlert = DeviceConfigMappingProfileHelper.FormatDuration(src.RecReminderAlerts, "s"),
				AllowSnapshots = src.AllowSnapshots,
				AllowBookmarks = src.AllowBookmarks,
				MaxEventTime =  DeviceConfigMappingProfileHelper.FormatDuration(DefaultMaxEventTime, "s"),
				AllowPriorityUpload = src.CameraAllowPriorityUpload,
			};

			// Runs after Events and VideoRecordingSettings are in place; the stop confirmation and
			// HDR flag are set after it so they hold whatever it writes, and HDR replaces the
			// false set by the VideoSettings map.
			DeviceConfigMappingProfileHelper.Update(dest, src, ctx);
			dest.RecordStopConfirmation = src.CameraStopConfirmation;
			dest.VideoRecordingSettings.CameraSettings.EnableHdr = src.EnableHdr;
		}
	}
}
