/*
 * Copies the recording settings that all vehicle recording-property types share from a vehicle
 * device profile. It runs inside an AutoMapper mapping: audio and video settings go through
 * ctx.Mapper, and the other fields are set directly.
 */
using Minotor.Boundary.Domain.WG.Configuration.Recording;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles.Recording;
using Minotor.Boundary.DeviceConfig.Vehicles;
using AutoMapper;
using Minotor.Boundary.DeviceConfig;

namespace Minotor.Boundary.Services.WG.Mutators.Extensions
{
    public static class VehicleRecordingPropertiesBaseExtensions
    {
        public static void UpdateCommonRecordingProperties(this VehicleRecordingPropertiesBase recordingProperties, VehicleDeviceProfileBase vehicle, ResolutionContext ctx)
        {
            // These two calls need maps from the profile type to VehicleAudioSettings and
            // VideoSettings in the mapper configuration. Without them, AutoMapper throws when the
            // call runs.
            recordingProperties.AudioRecordingSettings = ctx.Mapper.Map<VehicleAudioSettings>(vehicle);
            recordingProperties.VideoRecordingSettings = ctx.Mapper.Map<RecordingProperties.VideoSettings>(vehicle);
            // A new EventSettings object replaces any existing one. The three durations are
            // formatted by the helper with the "s" unit.
            recordingProperties.Events = new RecordingProperties.EventSettings
            {
                PreEvent = DeviceConfigMappingProfileHelper.FormatDuration(vehicle.PreEventRecording, "s"),
                PeriodicAlert = DeviceConfigMappingProfileHelper.FormatDuration(vehicle.RecReminderAlerts, "s"),
                MaxEventTime = DeviceConfigMappingProfileHelper.FormatDuration(vehicle.AutoStopMaxEventTime, "s"),
                AllowPriorityUpload = vehicle.CameraAllowPriorityUpload,
                IncludeBackgroundVideo = vehicle.CameraIncludeBackgroundVideo,
            };

            // A zero window becomes the bare string "0". Any other value gets a "days" suffix with
            // no space, so a value of 30 becomes "30days".
            recordingProperties.UnprotectedDataRetentionWindow = vehicle.CameraRatfRetentionPolicyTimeWindowDays == 0 ? "0" : $"{vehicle.CameraRatfRetentionPolicyTimeWindowDays}days";
            recordingProperties.OfficerLoginRequired = vehicle.UserLoginRequired;
        }
    }
}
