/*
 * Turns device web request models into domain objects, and domain results into response models,
 * mostly through the injected AutoMapper mapper. It also turns a device configuration into XML.
 * The XML comes from the serializer, and when the configuration carries override directives, the
 * string path rewrites it with the override service. The stream path reuses the string path in
 * that case and writes the result into a temporary stream. Each Convert overload is picked by the
 * type of its argument, and only the registration overload adds data not taken from its source.
 */
using System;
using System.IO;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Domain.WG.Configuration;
using Minotor.Boundary.Services;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.Utils;
using Minotor.Boundary.WebAPI.Models.EMAPI.Device;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Minotor.Boundary.Serialization;
using CameraDomain = Minotor.Boundary.Domain.WG.DeviceCamera;
using CameraRequestModel = Minotor.Boundary.WebAPI.Models.EMAPI.Device.CameraModel;
using DevicePresenceDomain = Minotor.Boundary.Domain.WG.DevicePresence;
using DeviceGeoLocationDomain = Minotor.Boundary.Domain.DeviceGeoLocation;
using DeviceGeoLocationRequestModel = Minotor.Boundary.WebAPI.Models.EMAPI.Device.GeoLocationModel;
using DevicePresenceRequestModel = Minotor.Boundary.WebAPI.Models.EMAPI.Device.DevicePresenceModel;
using DeviceStatisticsDomain = Minotor.Boundary.Domain.DeviceStatistics;
using DeviceStatisticsRequestModel = Minotor.Boundary.WebAPI.Models.EMAPI.Device.DeviceStatisticsModel;
using MicrophoneDomain = Minotor.Boundary.Domain.WG.DeviceMicrophone;
using MicrophoneRequestModel = Minotor.Boundary.WebAPI.Models.EMAPI.Device.MicrophoneModel;
using WGStatusModel = Minotor.Boundary.Services.WG.DeviceStatus;
using WGUpdateStatusModel = Minotor.Boundary.WebAPI.Models.EMAPI.Device.UpdateDeviceStatusRequestModel;
using static Minotor.Boundary.Utils.CollectionUtils;
using DeviceFirmwareDomain = Minotor.Boundary.Domain.WG.FirmwareDetails;
using DeviceFirmwareResponseModel = Minotor.Boundary.WebAPI.Models.EMAPI.Device.DeviceFirmwareResponseModel;

namespace Minotor.Boundary.WebAPI.Mutators
{
    public class DeviceMessageMutator : BaseMessageMutator, IDeviceMessageMutator
    {
        private readonly ITemporaryStreamProvider _streamProvider;
        private readonly IXmlConfigOverrideService _configOverrideService;
        private readonly IXmlSerializer _xmlSerializer;
        private readonly ILogger<DeviceMessageMutator> _logger;

        public DeviceMessageMutator(ITemporaryStreamProvider streamProvider, IXmlConfigOverrideService configOverrideService, 
            IXmlSerializer xmlSerializer, IMapper mapper, ILogger<DeviceMessageMutator> logger) : base(mapper)
        {
            _streamProvider = streamProvider;
            _configOverrideService = configOverrideService;
            _xmlSerializer = xmlSerializer;
            _logger = logger;
        }

        /// <summary>
        /// The agency id comes from the caller rather than the request body; it is set after
        /// mapping, so it replaces whatever the mapper put in AgencyId.
        /// </summary>
        public Device Convert(RegisterDeviceRequestModel source, Guid agencyId)
        {
            var domainDevice = Mapper.Map<Device>(source);
            domainDevice.AgencyId = agencyId;

            return domainDevice;
        }

        public RegisterDeviceResponseModel Convert(DeviceRegistration source) => 
            Mapper.Map<RegisterDeviceResponseModel>(source);

        public WGStatusModel Convert(WGUpdateStatusModel source) => 
            Mapper.Map<WGStatusModel>(source);

        public DeviceFirmwareResponseModel Convert(DeviceFirmwareDomain source) => 
            Mapper.Map<DeviceFirmwareResponseModel>(source);

        /// <summary>
        /// The stream comes from the provider and is returned open and positioned at its start, so
        /// the caller can read the XML at once and is the one left holding it.
        /// </summary>
        public Stream ConvertWGDeviceConfigurationToStream(WGDeviceConfiguration source)
        {
            var stream = _streamProvider.GetStream();
            // The override service works on a string, so with directives the rewritten text is
            // written into the stream; without them the serializer writes straight into the
            // stream.
            if (source.OverrideDirectives.HasAny())
            {
                var xml = ConvertWGDeviceConfigurationToString(source);
                // The writer is flushed but not disposed, since disposing a StreamWriter also
                // closes the stream that is being returned.
                var writer = new StreamWriter(stream);
                writer.Write(xml);
                writer.Flush();
            }
            else
            {
                _xmlSerializer.SerializeToStream(source, stream);
                stream.Flush();
            }

            // Both branches leave the position at the end of the written data, so it is rewound
            // here before the stream is handed back.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        public string ConvertWGDeviceConfigurationToString(WGDeviceConfiguration source)
        {
            var serializedXml = _xmlSerializer.Serialize(source);
            
            // The override service runs only when there are directives; otherwise the plain
            // serialized XML is returned.
            if (source.OverrideDirectives.HasAny())
            {
                var settings = new XmlOverrideSettings
                {
                    Directives = source.OverrideDirectives
                };
                // A failed override is logged and swallowed, so the caller gets the unmodified
                // serialized XML instead of an exception.
                try
                {
                    serializedXml = _configOverrideService.Override(serializedXml, settings);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Unable to override M500 configuration");
                }
            }

            return serializedXml;
        }

        public DevicePresenceDomain Convert(DevicePresenceRequestModel source) => 
            Mapper.Map<DevicePresenceDomain>(source);

        public DeviceGeoLocationDomain Convert(DeviceGeoLocationRequestModel source) => 
            Mapper.Map<DeviceGeoLocationDomain>(source);

        public DeviceStatisticsDomain Convert(DeviceStatisticsRequestModel source) => 
            Mapper.Map<DeviceStatisticsDomain>(source);

        public CameraDomain Convert(CameraRequestModel source) => 
            Mapper.Map<CameraDomain>(source);

        public MicrophoneDomain Convert(MicrophoneRequestModel source) => 
            Mapper.Map<MicrophoneDomain>(source);
    }
}
