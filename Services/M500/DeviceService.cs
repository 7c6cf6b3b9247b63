/*
 * Handles device-facing requests, including registration, configuration, firmware lookup and
 * state-capture upload. Registration creates a new session in the session registry under an id
 * taken from the device id provider. Most other calls first resolve the device's Did from its
 * device id through GetDid, which throws when there is no match. They then read records and
 * profiles from the config provider and convert them to M500 models. State-capture upload is a
 * two-step exchange handled by the file uploader: a create call returns an upload id, and an
 * upload call must then quote that id.
 */
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.Domain.M500;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.M500;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.M500.Mutators;
using Minotor.Boundary.Domain.M500.Configuration;

namespace Minotor.Boundary.Services.M500;

public class DeviceService : IDeviceService
{
    private readonly IDeviceSessionRegistry _deviceSessionRegistry;
    private readonly IDeviceIdProvider _deviceIdProvider;
    private readonly IDeviceResolver _deviceResolver;
    private readonly IDeviceConfigProvider _deviceConfigProvider;
    private readonly IDeviceConfigMutator _deviceConfigMutator;
    private readonly IDeviceImageProvider _deviceImageProvider;
    private readonly IFirmwareMutator _firmwareMutator;
    private readonly IFileUploader _fileUploadService;
    private readonly IDeviceLogger<DeviceService> _deviceServiceLogger;
    private readonly IDeviceLogger<DeviceSession> _deviceSessionLogger;

    public DeviceService(
        IDeviceSessionRegistry deviceSessionRegistry,
        IDeviceIdProvider deviceIdProvider,
        IDeviceResolver deviceResolver,
        IDeviceConfigProvider deviceConfigProvider,
        IDeviceConfigMutator deviceConfigMutator,
        IDeviceImageProvider deviceImageProvider,
        IFirmwareMutator firmwareMutator,
        IFileUploader fileUploadService,
        IDeviceLogger<DeviceService> deviceServiceLogger,
        IDeviceLogger<DeviceSession> deviceSessionLogger)
    {
        _deviceSessionRegistry = deviceSessionRegistry;
        _deviceIdProvider = deviceIdProvider;
        _deviceResolver = deviceResolver;
        _deviceConfigProvider = deviceConfigProvider;
        _deviceConfigMutator = deviceConfigMutator;
        _deviceImageProvider = deviceImageProvider;
        _firmwareMutator = firmwareMutator;
        _fileUploadService = fileUploadService;
        _deviceServiceLogger = deviceServiceLogger;
        _deviceSessionLogger = deviceSessionLogger;
    }
    
    public async Task<DeviceRegistration> RegisterDeviceAsync(Device device)
    {
        _deviceServiceLogger.LogInformation("Registering device s/n: " + device.SerialNumber + " ...");
        
        string serialNumber = device.SerialNumber;
        // The device id comes from the provider and does not depend on the serial number, so each
        // registration can receive a different id.
        var deviceId = _deviceIdProvider.GetDeviceId(device);
        var registration = new DeviceRegistration(deviceId, device);
        
        // A duplicate serial number only produces a warning, and a new session is still built and
        // registered.
        if (_deviceSessionRegistry.HasDeviceSession(serialNumber))
        {
            _deviceServiceLogger.LogWarning("Device with s/n '" + serialNumber + "' is already registered");
        }

        var deviceSession = new DeviceSession(registration, _deviceSessionLogger);
        
        await _deviceSessionRegistry.RegisterAsync(deviceSession);
        _deviceServiceLogger.LogInformation($"Registered session id '{registration.DeviceId}' for device s/n: '{serialNumber}'");
        
        return await Task.FromResult(registration);
    }

    public async Task<DateTime> UpdateDeviceStatusAsync(Guid deviceId, DeviceStatus data)
    {
        _deviceServiceLogger.LogDebug($"Updating status of device id: {deviceId} ...");
        // The returned value is the current UTC time at the moment of the call.
        return await Task.FromResult(DateTime.UtcNow);
    }

    public Task<string> GetConfigurationRevisionAsync(Guid agencyId, Guid deviceId)
    {
        _deviceServiceLogger.LogInformation($"Retrieving configuration revision by device id: {deviceId} ...");

        string did = GetDid(deviceId);
        
        return _deviceConfigProvider.GetDeviceConfigRevisionAsync(did);
    }

    /// <summary>
    /// This overload reads the configuration by numeric id directly, with no Did resolution, so it
    /// cannot throw the resolver's DeviceSessionException.
    /// </summary>
    public async Task<M500Configuration?> GetDeviceConfiguration(long deviceId)
    {
        _deviceServiceLogger.LogInformation($"Retrieving configuration by device ID: {deviceId} ...");
        
        DeviceConfig.DeviceConfig deviceConfig = await _deviceConfigProvider.GetDeviceConfigAsync(deviceId);
         
        return _deviceConfigMutator.Convert(deviceConfig);
    }
    
    public async Task<M500Configuration?> GetDeviceConfiguration(Guid agencyId, Guid deviceId)
    {
        // Resolving the Did first means that an unknown device id throws before any configuration
        // read.
        string did = GetDid(deviceId);
        
        _deviceServiceLogger.LogInformation($"Retrieving configuration by agencyId: {agencyId} and did: {did} ({deviceId}) ...");
        
        DeviceConfig.DeviceConfig deviceConfig = await _deviceConfigProvider.GetDeviceConfigAsync(did);
         
        return _deviceConfigMutator.Convert(deviceConfig);
    }

    public async Task<FirmwareDetails?> GetFirmwareDetailsAsync(Guid deviceId)
    {
        var did = GetDid(deviceId);
        
        _deviceServiceLogger.LogInformation($"Retrieving {nameof(FirmwareDetails)} of Did: {did} ({deviceId}) ...");
        
        // The checks run in this order: Did resolution, then an open session, then the device
        // record, then its profile reference. Each missing item throws, and only a missing
        // firmware image leads to a null result.
        var deviceSession = _deviceSessionRegistry.GetDeviceSessionByDeviceId(deviceId);
        if (deviceSession == null)
        {
            throw new DeviceSessionException($"No device session found for device with Did: {did}");
        }
        
        var deviceRecord = await _deviceConfigProvider.GetDeviceRecordAsync(did);
        if (deviceRecord == null)
        {
            throw new DataIntegrityException($"No device record found for device with Did: {did}");
        }
        
        if (deviceRecord.DeviceProfile == null)
        {
            throw new DataIntegrityException($"No device profile found for device with Did: {did}");
        }
        
        // Body cameras get BWC firmware, and every other device type gets FV firmware.
        var targetType = (deviceSession.Device.DeviceType) == DeviceType.BODY_CAM
            ? DeviceImageType.BWC_FIRMWARE
            : DeviceImageType.FV_FIRMWARE;

        // If device record is configured to be auto upgraded to specific firmware version, return the firmware details object
        // representing the firmware details of the target version. Otherwise return the firmware details representing the latest
        // firmware version for the device type. If no firmware exists at all for the device type, return null.
        var deviceImageRecord = await _deviceImageProvider.GetTargetOrDefaultOrLatestFirmwareForTypeAsync(targetType, deviceRecord.FirmwareAutoUpgradeTargetId);
        if (deviceImageRecord == null)
        {
            _deviceServiceLogger.LogWarning($"No firmware image exists for device of type {targetType} with Did: {did}");
            return null;
        }
        
        // The profile configuration supplies the public URI, whose host and port are used for the
        // firmware download address.
        var deviceProfile = _deviceConfigProvider.GetDeviceProfile(deviceRecord.DeviceProfile);
        if (deviceProfile == null)
        {
            throw new DataIntegrityException($"Failed to get device profile configuration for device with Did: {did}");
        }
        
        var publicUri = await _deviceConfigProvider.GetPublicUriAsync(deviceProfile);
        
        var result = _firmwareMutator.Convert(deviceImageRecord);
        
        // Latest is set to true on every returned result, whether the record is the auto-upgrade
        // target or the newest image. The URI is rebuilt from the public host and port plus the
        // image id.
        result.Latest = true;
        result.UpdateUri(publicUri.Host, publicUri.Port, deviceImageRecord.ImageId);
        result.Version = deviceImageRecord.ImageVersion;

        return result;
    }

    /// <summary>
    /// The pending upload is registered under the device's Did, and the returned id must be passed
    /// to UploadStateCaptureAsync as stateCaptureId.
    /// </summary>
    public async Task<Guid> CreateStateCaptureAsync(Guid deviceId, string fileName)
    {
        _deviceServiceLogger.LogInformation($"Creating State Capture of device id: {deviceId} ...");

        var did = GetDid(deviceId);
        var uploadRecord = await _fileUploadService.CreateFileUploadAsync(did, fileName);

        return uploadRecord.Id;
    }

    public Task UploadStateCaptureAsync(Guid deviceId, Guid stateCaptureId, string fileName, Stream stream, long size)
    {
        _deviceServiceLogger.LogInformation($"Uploading State Capture '{stateCaptureId}' of device id: {deviceId} ...");
        
        // The upload is found only by stateCaptureId. With FileUploader, an id that was never
        // created or has already expired throws DeviceSessionException.
        return _fileUploadService.UploadFileAsync(stateCaptureId, stream, size);
    }

    private string GetDid(Guid deviceId)
    {
        // Callers always receive a non-null Did, because a failed lookup becomes a
        // DeviceSessionException here.
        var did = _deviceResolver.GetDidByDeviceId(deviceId);
        if (did == null)
        {
            throw new DeviceSessionException($"Unable to resolve Did by device id: {deviceId}");
        }

        return did;
    }
}
