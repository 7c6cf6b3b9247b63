/*
 * Serves a connected device's requests: session registration, status, presence, location and
 * camera updates, configuration and firmware lookups, and metric and state-capture uploads. Most
 * methods start from the device id and resolve the session, Did or registration through private
 * helpers that throw DeviceSessionException when the lookup fails. Status-type updates go to the
 * agent status manager. Configuration reads pass the session policy first, then the config
 * provider and mutator. Uploads take two calls: a create that returns an id, then an upload under
 * that id.
 */
using Minotor.Boundary.Agent;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Domain.WG.Configuration;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.WG.Exceptions;
using Minotor.Boundary.Services.WG.Mutators;
using Minotor.Boundary.WG;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Minotor.Boundary.Services.WG;

public class DeviceService : IDeviceService
{
    private readonly IDeviceSessionRegistry _deviceSessionRegistry;
    private readonly IDeviceSessionPolicyBuilder _deviceSessionPolicyBuilder;
    private readonly IDeviceResolver _deviceResolver;
    private readonly IDeviceProvider _deviceProvider;
    private readonly IDeviceConfigProvider _deviceConfigProvider;
    private readonly IDeviceConfigMutator _deviceConfigMutator;
    private readonly IFirmwareProvider _firmwareProvider;
    private readonly IFileUploader _fileUploadService;
    private readonly IAgentStatusManager _agentStatusManager;
    private readonly IDeviceLogger<DeviceService> _logger;

    #region CTOR

    public DeviceService(
        IDeviceSessionRegistry deviceSessionRegistry,
        IDeviceSessionPolicyBuilder deviceSessionPolicyBuilder,
        IDeviceResolver deviceResolver,
        IDeviceProvider deviceProvider,
        IDeviceConfigProvider deviceConfigProvider,
        IDeviceConfigMutator deviceConfigMutator,
        IFirmwareProvider firmwareProvider,
        IFileUploader fileUploadService,
        IAgentStatusManager agentStatusManager,
        IDeviceLogger<DeviceService> logger)
    {
        _deviceSessionRegistry = deviceSessionRegistry;
        _deviceSessionPolicyBuilder = deviceSessionPolicyBuilder;
        _deviceResolver = deviceResolver;
        _deviceProvider = deviceProvider;
        _deviceConfigProvider = deviceConfigProvider;
        _deviceConfigMutator = deviceConfigMutator;
        _firmwareProvider = firmwareProvider;
        _fileUploadService = fileUploadService;
        _agentStatusManager = agentStatusManager;
        _logger = logger;
    }

    #endregion CTOR

    public async Task<DeviceRegistration> RegisterDeviceAsync(Device device, string assignmentInfo = null)
    {
        var serialNumber = device.SerialNumber;

        _logger.LogInformation("Registering device s/n: " + serialNumber + " ...");
        var deviceSession = await _deviceSessionRegistry.CreateAsync(device);
        _logger.LogInformation($"Registered session id '{deviceSession.DeviceId}' for device s/n: '{serialNumber}'");

        // Task.FromResult only wraps the registration already at hand, so this await adds no extra
        // wait.
        return await Task.FromResult(deviceSession.DeviceRegistration);
    }

    public async Task<DateTime> UpdateDeviceStatusAsync(Guid deviceId, DeviceStatus data)
    {
        _logger.LogDebug($"Updating status of device id: {deviceId} ...");

        // Same lookup and exception as GetDeviceRegistration, written out inline.
        var deviceRegistration = _deviceProvider.GetDeviceRegistrationByDeviceId(deviceId);
        if (deviceRegistration is null)
        {
            throw new DeviceSessionException($"Unable to resolve device by device id: '{deviceId}'");
        }

        // Only the event count and size go into the upload status, next to charge and battery;
        // CapacityPercentage is not forwarded.
        _agentStatusManager.UpdateDeviceStatus(
            deviceRegistration,
            new PushUploadStatusModel(data.EventsOnDisk, data.EventsSizeOnDisk),
            data.FullyCharged,
            data.BatteryPercentage);
        
        // The returned time is the server's UTC clock, read after the status has been handed on.
        return await Task.FromResult(DateTime.UtcNow);
    }

    /// <summary>
    /// Retrieves the configuration revision
    /// </summary>
    /// <param name="agencyId">Id of the agency that the device is assigned to</param>
    /// <param name="deviceId">Id of the device</param>
    public Task<string> GetConfigurationRevisionAsync(Guid agencyId, Guid deviceId, PasswordVersion passwordVersion)
    {
        _logger.LogInformation($"Retrieving configuration revision by device id: {deviceId} ...");

        var deviceSession = GetDeviceSession(deviceId);
        var policy = _deviceSessionPolicyBuilder.Build(deviceSession);
        // When the policy blocks downloads, the device gets back the version it already reports,
        // or an empty string. The Did is then never resolved, so an unknown Did cannot fail this
        // path.
        if (!policy.ConfigurationDownloadAllowed)
        {
            return Task.FromResult(deviceSession.Device.ConfigVersion ?? string.Empty);
        }

        var did = GetDid(deviceId);
        return _deviceConfigProvider.GetDeviceConfigRevisionAsync(did, passwordVersion);
    }

    /// <summary>
    /// Retrieves the configuration.
    /// </summary>
    /// <param name="deviceId">The device id.</param>
    public async Task<WGDeviceConfiguration> GetDeviceConfiguration(long deviceId, PasswordVersion passwordVersion)
    {
        _logger.LogInformation($"Retrieving configuration by device ID: {deviceId} ...");
        var config = await _deviceConfigProvider.GetDeviceConfigAsync(deviceId, passwordVersion);
        return _deviceConfigMutator.Convert(config, passwordVersion);
    }

    /// <summary>
    /// Retrieves the configuration.
    /// </summary>
    /// <param name="agencyId">Id of the agency that the device is assigned to</param>
    /// <param name="deviceId">Id of the device</param>
    public async Task<WGDeviceConfiguration> GetDeviceConfiguration(Guid agencyId, Guid deviceId, PasswordVersion passwordVersion)
    {
        var deviceSession = GetDeviceSession(deviceId);
        var policy = _deviceSessionPolicyBuilder.Build(deviceSession);
        // Unlike the revision call, a blocked download throws here instead of returning anything.
        if (!policy.ConfigurationDownloadAllowed)
        {
            throw new ConfigurationDownloadNotAllowedException("Configuration download is not allowed by device session policy");
        }

        var did = GetDid(deviceId);
        _logger.LogInformation($"Retrieving configuration by agencyId: {agencyId} and did: {did} ({deviceId}) ...");

        var config = await _deviceConfigProvider.GetDeviceConfigAsync(did, passwordVersion);
        return _deviceConfigMutator.Convert(config, passwordVersion);
    }
    
    public async Task<FirmwareDetails> GetFirmwareDetailsAsync(Guid deviceId)
    {
        // The Did is resolved before the session check, so an id with neither fails with the Did
        // message.
        var did = GetDid(deviceId);
        _logger.LogInformation($"Retrieving {nameof(FirmwareDetails)} of Did: {did} ({deviceId}) ...");

        var deviceSession = _deviceSessionRegistry.GetDeviceSessionByDeviceId(deviceId);
        if (deviceSession == null)
        {
            throw new DeviceSessionException("No device session found for device with Did: " + did);
        }

        var firmwareDetails = await _firmwareProvider.GetDefaultFirmwareAsync(did, deviceSession.Device.DeviceType);
        // Missing firmware is logged as a warning, and null goes back to the caller rather than an
        // exception.
        if (firmwareDetails == null)
        {
            _logger.LogWarning("No firmware exists for device Did: " + did);
        }

        return firmwareDetails;
    }

    public async Task<Guid> CreateMetricAsync(Guid deviceId, string filename)
    {
        _logger.LogInformation($"Creating Metric of device id: {deviceId} ...");

        var did = GetDid(deviceId);
        // Same two steps as a state capture: the returned id addresses the later upload.
        var file = await _fileUploadService.CreateFileUploadAsync(did, filename, null);
        // This id is the metricId that UploadMetricAsync expects.
        return file.Id;
    }

    /// <summary>
    /// The size comes from stream.Length, which throws for streams that can't seek. deviceId and
    /// filename only appear in the log, and Completed is returned whenever the upload call doesn't
    /// throw.
    /// </summary>
    public async Task<AssetStatus> UploadMetricAsync(Guid deviceId, Guid metricId, string filename, Stream stream)
    {
        _logger.LogInformation($"Uploading Metric '{metricId}' of device id: {deviceId} ...");

        // The whole push (create, put, complete) has finished once this returns.
        await _fileUploadService.UploadFileAsync(metricId, stream, stream.Length);
        return AssetStatus.Completed;
    }

    public async Task<Guid> CreateStateCaptureAsync(Guid deviceId, string fileName)
    {
        _logger.LogInformation($"Creating State Capture of device id: {deviceId} ...");

        var did = GetDid(deviceId);
        var file = await _fileUploadService.CreateFileUploadAsync(did, fileName, null);
        return file.Id;
    }

    /// <summary>
    /// Unlike metrics, the size is given by the caller rather than read from the stream, and the
    /// uploader's task is returned without awaiting.
    /// </summary>
    public Task UploadStateCaptureAsync(Guid deviceId, Guid stateCaptureId, string fileName, Stream stream, long size)
    {
        _logger.LogInformation($"Uploading State Capture '{stateCaptureId}' of device id: {deviceId} ...");
        return _fileUploadService.UploadFileAsync(stateCaptureId, stream, size);
    }

    public Task UpdateStateCaptureAsync(Guid deviceId, Guid stateCaptureId, string uri)
    {
        _logger.LogInformation($"Updating State Capture '{stateCaptureId}' of device id: {deviceId} with Uri: {uri} ...");
        // Only the upload id and uri reach the uploader; deviceId is used for the log line.
        return _fileUploadService.UpdateFileUploadAsync(stateCaptureId, uri);
    }

    public Task UpdateDevicePresenceAsync(
        Guid deviceId,
        DevicePresence devicePresence,
        bool geoLocationPolicy,
        DeviceGeoLocation? deviceGeoLocation = null,
        DeviceStatistics deviceStatistics = null)
    {
        _logger.LogDebug($"Updating Presence of device id `{deviceId}`...");

        // Throws before any presence change is passed on if the device has no registration;
        // geoLocationPolicy goes through unchanged.
        var registration = GetDeviceRegistration(deviceId);

        _agentStatusManager.UpdateDevicePresence(registration, devicePresence, geoLocationPolicy, deviceGeoLocation, deviceStatistics);

        return Task.CompletedTask;
    }

    public Task UpdateDeviceGeoLocationAsync(Guid deviceId, DeviceGeoLocation deviceGeoLocation, DeviceStatistics deviceStatistics = null)
    {
        _logger.LogDebug($"Updating Geo Location of device id `{deviceId}`...");

        var registration = GetDeviceRegistration(deviceId);

        _agentStatusManager.UpdateGeoLocation(registration, deviceGeoLocation, deviceStatistics);

        return Task.CompletedTask;
    }

    public Task UpdateDeviceCamerasAsync(Guid deviceId, IList<DeviceCamera> cameras, IList<DeviceMicrophone> microphones = null,
        DeviceGeoLocation? deviceGeoLocation = null, DeviceStatistics deviceStatistics = null)
    {
        _logger.LogDebug($"Updating Cameras of device id `{deviceId}`...");

        var registration = GetDeviceRegistration(deviceId);

        // A null microphone list becomes an empty one. Statistics go only with the camera update,
        // and any location follows in a second call without them.
        _agentStatusManager.UpdateCameras(registration, cameras, microphones ?? new List<DeviceMicrophone>(), deviceStatistics);
        // A location sent with the cameras updates the device's location as its own post does.
        if (deviceGeoLocation != null)
            _agentStatusManager.UpdateGeoLocation(registration, deviceGeoLocation.Value);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Each of the three helpers turns a null lookup into DeviceSessionException, so callers never
    /// continue with a missing session, Did or registration.
    /// </summary>
    private DeviceSession GetDeviceSession(Guid deviceId)
    {
        var result = _deviceSessionRegistry.GetDeviceSessionByDeviceId(deviceId);
        if (result is null)
        {
            throw new DeviceSessionException($"No device session registered for device id: {deviceId}");
        }

        return result;
    }

    private string GetDid(Guid deviceId)
    {
        var result = _deviceResolver.GetDidByDeviceId(deviceId);
        if (result is null)
        {
            throw new DeviceSessionException($"Unable to resolve Did by device id: {deviceId}");
        }

        return result;
    }

    private DeviceRegistration GetDeviceRegistration(Guid deviceId)
    {
        var deviceRegistration = _deviceProvider.GetDeviceRegistrationByDeviceId(deviceId);
        if (deviceRegistration is null)
        {
            throw new DeviceSessionException($"Unable to resolve device by device id: '{deviceId}'");
        }

        return deviceRegistration;
    }
}
