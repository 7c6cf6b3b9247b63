using System;
using System.Collections.Generic;
using AutoMapper;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG.Configuration;
using Minotor.Boundary.Domain.WG.Configuration.Recording;
using Minotor.Boundary.Serialization;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services.WG.Mutators
{
    /// <summary>
    /// The maps every device family's profile uses: camera streams, backend server
    /// authentication and the profile's XML override directives.
    /// </summary>
    public class DeviceConfigCommonMappingProfile : Profile
    {
        private readonly IJsonSerializer _jsonSerializer;
        private readonly ILogger<DeviceConfigCommonMappingProfile> _logger;

        public DeviceConfigCommonMappingProfile(IJsonSerializer jsonSerializer, ILogger<DeviceConfigCommonMappingProfile> logger)
        {
            _jsonSerializer = jsonSerializer;
            _logger = logger;

            AllowNullCollections = true;
            AllowNullDestinationValues = true;
            Init();
        }

        private void Init()
        {
            // An unset stream (e.g. no secondary stream) stays null.
            CreateMap<DeviceProfileWGConfig.Stream, RecordingProperties.CameraStream>()
                .ConvertUsing((src, _) => src == null
                    ? null
                    : new RecordingProperties.CameraStream
                    {
                        Resolution = src.Resolution switch
                        {
                            DeviceProfileWGConfig.Resolution.P1080 => "1080p",
                            DeviceProfileWGConfig.Resolution.P720 => "720p",
                            DeviceProfileWGConfig.Resolution.P480 => "480p",
                            _ => throw new ArgumentOutOfRangeException(nameof(src), $"Invalid resolution: {src.Resolution}")
                        },
                        Quality = src.Quality.ToString(),
                        FrameRate = src.FrameRate
                    });

            // The security mode is carried over by name.
            CreateMap<CertificateSecurityConfig, BackendServerAuthentication>()
                .ForMember(dest => dest.ServerSecurityMode, opt => opt.MapFrom(src => src.SecurityMode))
                .ForMember(dest => dest.TrustAnchorCertificate, opt => opt.MapFrom(src => src.VideoManagerCertificateAuthorityPem));

            CreateMap<string, IList<XmlOverrideDirective>>()
                .ConvertUsing((src, _) => ParseJsonOverrides(src));
        }

        /// <summary>
        /// Blank text gives no directives; text that fails to parse is logged and gives none, so a
        /// bad override never stops the configuration from being built.
        /// </summary>
        private IList<XmlOverrideDirective> ParseJsonOverrides(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            try
            {
                return _jsonSerializer.Deserialize<DeviceProfileJsonOverrides>(value)?.Xml;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to deserialize JsonOverrides");
                return null;
            }
        }
    }
}
