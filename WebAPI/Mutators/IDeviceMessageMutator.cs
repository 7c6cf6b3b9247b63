/*
 * Declares the conversions a device endpoint needs: request models into domain or service objects,
 * domain results back into response models, and a WG device configuration into text or a stream.
 * The aliases keep apart same-named types from the domain, service and API model namespaces. Most
 * methods are overloads of Convert, picked by parameter type. Through IMessageMutator an
 * implementation must also provide the shared date conversions.
 */
using System;
using System.IO;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Domain.WG.Configuration;
using Minotor.Boundary.WebAPI.Models.EMAPI.Device;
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
using DeviceFirmwareDomain = Minotor.Boundary.Domain.WG.FirmwareDetails;
using DeviceFirmwareResponseModel = Minotor.Boundary.WebAPI.Models.EMAPI.Device.DeviceFirmwareResponseModel;

namespace Minotor.Boundary.WebAPI.Mutators
{
    /// <summary>
    /// Converts between the device API models and the domain, and renders device configurations
    /// as XML.
    /// </summary>
    public interface IDeviceMessageMutator : IMessageMutator
    {
        /// <summary>
        /// Takes the agency id alongside the request model to build the domain Device.
        /// </summary>
        Device Convert(RegisterDeviceRequestModel source, Guid agencyId);

        RegisterDeviceResponseModel Convert(DeviceRegistration source);

        /// <summary>
        /// Maps the API status update into the WG service's DeviceStatus, not a domain type.
        /// </summary>
        WGStatusModel Convert(WGUpdateStatusModel source);

        DeviceFirmwareResponseModel Convert(DeviceFirmwareDomain source);

        /// <summary>
        /// The same configuration rendered two ways: as a stream and as a string.
        /// </summary>
        Stream ConvertWGDeviceConfigurationToStream(WGDeviceConfiguration source);

        string ConvertWGDeviceConfigurationToString(WGDeviceConfiguration source);

        DevicePresenceDomain Convert(DevicePresenceRequestModel source);

        DeviceGeoLocationDomain Convert(DeviceGeoLocationRequestModel source);

        DeviceStatisticsDomain Convert(DeviceStatisticsRequestModel source);

        CameraDomain Convert(CameraRequestModel source);

        MicrophoneDomain Convert(MicrophoneRequestModel source);
    }
}
