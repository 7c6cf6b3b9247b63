using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.Domain.WG.Configuration;
using Minotor.Boundary.Domain.WG.Configuration.Bodyworn.SVX;
using Minotor.Boundary.Domain.WG.Configuration.Bodyworn.V700;
using Minotor.Boundary.Domain.WG.Configuration.Recording;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500;
using Minotor.Boundary.Domain.WG.Configuration.Vehicles.M500E;
using DeviceProfileEventTag = Minotor.Boundary.DeviceConfig.EventTag;

namespace Minotor.Boundary.Services.WG.Mutators
{
    /// <summary>
    /// Fills the configuration parts every device family shares: header, department info with the
    /// event tags, system info basics, recording retention and backend server addresses.
    /// </summary>
    internal static class DeviceConfigMappingProfileHelper
    {
        private const string EventCategoryIdentifier = "EventCategory";
        private const string ConfigSource = "elx";
        private const int DefaultLvsCtlPort = 25820;
        private const string AutoLocale = "auto";

        /// <summary>
        /// A negative value means unset and gives an empty string, e.g. (30, "s") gives "30s".
        /// </summary>
        internal static string FormatDuration(int value, string unit) => value < 0 ? "" : $"{value}{unit}";

        /// <summary>
        /// Sets the header, department, live view and streaming sections and creates the family's
        /// system info with the admin password, time zone, locale and GPS settings; a vehicle also
        /// gets its officer list from the assigned operator.
        /// </summary>
        internal static void Update(WGDeviceConfiguration dest, DeviceConfig.DeviceConfig src, IRuntimeMapper mapper)
        {
            var wgConfig = src.DeviceProfile.Configuration.WGConfig;

            dest.ConfigName = src.DeviceProfile.Name;
            dest.DeviceConfigurationId = src.Id;
            dest.AgencyId = src.AgencyId;
            dest.ContentsRevision = src.ContentsRevision;
            dest.ConfigSource = ConfigSource;
            dest.DeviceInfo = new DeviceInfo { DeviceId = src.DeviceId };
            dest.DepartmentInfo = new DepartmentInfo
            {
                Name = null,
                DepartmentId = src.AgencyId,
                AssignmentInfo = src.AssignmentInfo?.ToBase64(),
                EventTagsList = new DepartmentInfo.EventTagList
                {
                    CriticalOverrideAllowed = false,
                    ShowServerRetention = false,
                    EventTags = (src.EventTags ?? new List<DeviceProfileEventTag>()).Select(CreateEventTag).ToArray()
                }
            };
            dest.LvsConfiguration = new LvsConfiguration
            {
                LvsServerIp = "",
                LvsCtlPort = DefaultLvsCtlPort,
                AllowLiveAudioStreaming = false,
                AllowLiveVideoStreaming = false,
                LvsConfirmation = false,
                LvsDisplay = false,
                LvsSound = false
            };
            // Left out when the profile does not set it, so older firmware never sees the element.
            dest.LiveStreamConfiguration = wgConfig.StreamOutsideRecording.HasValue
                ? new LiveStreamConfiguration { StreamOutOfRecording = wgConfig.StreamOutsideRecording }
                : null;

            SystemInfo systemInfo = dest switch
            {
                M500Configuration m500 => m500.SystemInfo ??= new M500SystemInfo(),
                M500EConfiguration m500E => m500E.SystemInfo ??= new M500ESystemInfo(),
                V700Configuration v700 => v700.SystemInfo ??= new V700SystemInfo(),
                SvxConfiguration svx => svx.SystemInfo ??= new SvxSystemInfo(),
                _ => null
            };

            if (systemInfo != null)
            {
                systemInfo.AdminPassword = src.AdminPasswordHash;
                systemInfo.TimeZoneName = wgConfig.TimeZone;
                systemInfo.Locale = wgConfig.Locale == null || wgConfig.Locale == AutoLocale
                    ? src.DefaultLocale
                    : wgConfig.Locale;
                systemInfo.Gps ??= new GpsSettings();
            }

            if (dest is VehicleConfigurationBase vehicle)
            {
                vehicle.OfficerList = src.Operator != null
                    ? new[] { mapper.Map<Officer>(src.Operator) }
                    : Array.Empty<Officer>();
            }
        }

        /// <summary>
        /// Adds what the family maps leave unset; runs after Events and VideoRecordingSettings are
        /// assigned and overwrites nothing already set.
        /// </summary>
        internal static void Update(RecordingProperties dest, DeviceProfileWGConfig src, ResolutionContext ctx)
        {
            dest.UnprotectedDataRetentionWindow ??=
                src.CameraRatf &&
                src.CameraRatfRetentionPolicy == DeviceProfileWGConfig.RatfRetentionPolicies.TimeWindow &&
                src.CameraRatfRetentionPolicyTimeWindowDays != 0
                    ? $"{src.CameraRatfRetentionPolicyTimeWindowDays}days"
                    : "0";

            if (dest.Events != null)
            {
                dest.Events.IncludeBackgroundVideo = src.CameraIncludeBackgroundVideo;
            }
        }

        internal static void Update(NetworkConfiguration dest, NetworkSettings src)
        {
            dest.BackendServerDomainName = src.PrimaryHost;
            dest.BackendServerPort = src.PrimaryPort;
            dest.SecondaryBackendServerDomainName = src.SecondaryHost;
            dest.SecondaryBackendServerPort = src.SecondaryPort;
            dest.SecondaryBackendServerTreatAsLte = src.SecondaryUploadServerLte;
            dest.DnsServer1 = src.Dns?.DnsServer1;
            dest.DnsServer2 = src.Dns?.DnsServer2;
        }

        /// <summary>
        /// The event category tag always uses the field name "EventCategory". Option tags list
        /// their options; free-text tags are validated as numeric (type 1) or not at all (type 0).
        /// </summary>
        private static DepartmentInfo.EventTag CreateEventTag(DeviceProfileEventTag tag)
        {
            var answer = tag.Type switch
            {
                DeviceProfileEventTag.ValueType.Option => new DepartmentInfo.Answer
                {
                    Type = 0,
                    Value = 0,
                    AnswerItems = (tag.Options ?? Array.Empty<EventTagOption>()).Select(option => new DepartmentInfo.AnswerItem
                    {
                        Caption = option.Label,
                        Critical = option.Critical,
                        Default = option.Default,
                        Order = option.Order
                    }).ToArray()
                },
                DeviceProfileEventTag.ValueType.Alphanumeric => new DepartmentInfo.Answer
                {
                    Type = 0,
                    Value = 1
                },
                DeviceProfileEventTag.ValueType.Numeric => new DepartmentInfo.Answer
                {
                    Type = 1,
                    Value = 1
                },
                _ => throw new ArgumentOutOfRangeException(nameof(tag), $"Invalid event tag for department info: {tag.Type}")
            };

            return new DepartmentInfo.EventTag
            {
                Field = tag.IsEventCategory ? EventCategoryIdentifier : tag.Identifier,
                Order = tag.ListPosition,
                Required = tag.Required,
                Visible = true,
                Prompt = new DepartmentInfo.Prompt
                {
                    Timeout = tag.Timeout,
                    Value = tag.Label
                },
                Answer = answer
            };
        }
    }
}
