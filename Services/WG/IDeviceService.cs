/*
 * Contract for work on one device: registration, status, presence and location reports,
 * configuration, revision and firmware lookups, and uploads of metrics and state captures. Most
 * members take the device's Guid. Uploads follow a create-then-upload order, where a Create call
 * returns a Guid that the later calls take.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.IO;

using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Domain.WG.Configuration;

namespace Minotor.Boundary.Services.WG
{
    public interface IDeviceService
    {
        /// <summary>
        /// Registers a new device.
        /// </summary>
        /// <param name="device">The device registration to create.</param>
        /// <param name="assignmentInfo">The officer assignment information.</param>
        /// <returns>Returns the registered device.</returns>
        Task<DeviceRegistration> RegisterDeviceAsync(Device device, string assignmentInfo = null);


        /// <summary>
        /// Updates the status of a device.
        /// </summary>
        /// <param name="deviceId">The GUID of the device</param>
        /// <param name="data">The status of the device.</param>
        Task<DateTime> UpdateDeviceStatusAsync(Guid deviceId, DeviceStatus data);

        /// <summary>
        /// The revision lookup and both configuration overloads take a PasswordVersion along with
        /// the device identity.
        /// </summary>
        Task<string> GetConfigurationRevisionAsync(Guid agencyId, Guid deviceId, PasswordVersion passwordVersion);

        /// <summary>
        /// Overload keyed by a long device id with no agency, unlike the Guid overload below.
        /// </summary>
        Task<WGDeviceConfiguration> GetDeviceConfiguration(long deviceId, PasswordVersion passwordVersion);
        Task<WGDeviceConfiguration> GetDeviceConfiguration(Guid agencyId, Guid deviceId, PasswordVersion passwordVersion);
        Task<FirmwareDetails> GetFirmwareDetailsAsync(Guid deviceId);

        /// <summary>
        /// Returns a Guid of the kind UploadMetricAsync takes as metricId.
        /// </summary>
        Task<Guid> CreateMetricAsync(Guid deviceId, string filename);
        Task<AssetStatus> UploadMetricAsync(Guid deviceId, Guid metricId, string filename, Stream stream);

        /// <summary>
        /// State captures have three steps: create, which returns the id; upload the stream, whose
        /// length is given explicitly as size; then record a uri against the same id.
        /// </summary>
        Task<Guid> CreateStateCaptureAsync(Guid deviceId, string fileName);
        Task UploadStateCaptureAsync(Guid deviceId, Guid stateCaptureId, string fileName, Stream stream, long size);
        Task UpdateStateCaptureAsync(Guid deviceId, Guid stateCaptureId, string uri);

        /// <summary>
        /// geoLocationPolicy must always be given. Location and statistics are optional and default
        /// to null, as they do in the two calls below.
        /// </summary>
        Task UpdateDevicePresenceAsync(Guid deviceId, DevicePresence devicePresence, bool geoLocationPolicy, DeviceGeoLocation? deviceGeoLocation = null, DeviceStatistics deviceStatistics = null);
        Task UpdateDeviceGeoLocationAsync(Guid deviceId, DeviceGeoLocation deviceGeoLocation, DeviceStatistics deviceStatistics = null);
        /// <summary>
        /// The microphone list is optional here, while the camera list is required.
        /// </summary>
        Task UpdateDeviceCamerasAsync(Guid deviceId, IList<DeviceCamera> cameras, IList<DeviceMicrophone> microphones = null, DeviceGeoLocation? deviceGeoLocation = null, DeviceStatistics deviceStatistics = null);
    }
}
