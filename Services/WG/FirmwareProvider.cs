using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.DeviceConfig.Mutators;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.WG.Mutators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Minotor.Boundary.Services.WG;

/// <summary>
/// Picks firmware images from the device_image table: the device's pinned auto-upgrade target,
/// else the default image of the type, else the newest one. Deleted images are never offered.
/// </summary>
public class FirmwareProvider : IFirmwareProvider
{
    private static readonly char[] HwRevisionSeparators = { ',', ';', ' ' };

    private readonly EntityRepositoryFactory _entityRepositoryFactory;
    private readonly IDeviceRecordMutator _deviceRecordMutator;
    private readonly IPublicUriBuilder _publicUriBuilder;
    private readonly IFirmwareMutator _firmwareMutator;
    private readonly IDeviceLogger<FirmwareProvider> _logger;

    public FirmwareProvider(
        EntityRepositoryFactory entityRepositoryFactory,
        IDeviceRecordMutator deviceRecordMutator,
        IPublicUriBuilder publicUriBuilder,
        IFirmwareMutator firmwareMutator,
        IDeviceLogger<FirmwareProvider> logger)
    {
        _entityRepositoryFactory = entityRepositoryFactory;
        _deviceRecordMutator = deviceRecordMutator;
        _publicUriBuilder = publicUriBuilder;
        _firmwareMutator = firmwareMutator;
        _logger = logger;
    }

    /// <summary>
    /// Throws when the device record or its profile is missing; null only when no image exists for
    /// the device's image type.
    /// </summary>
    public async Task<FirmwareDetails> GetDefaultFirmwareAsync(string did, DeviceType deviceType)
    {
        var deviceRecord = await _entityRepositoryFactory.CreateDeviceRepository().GetDeviceAsync(did);
        if (deviceRecord == null)
        {
            throw new DataIntegrityException($"No device record found for device with Did: {did}");
        }

        if (deviceRecord.DeviceProfile == null)
        {
            throw new DataIntegrityException($"No device profile found for device with Did: {did}");
        }

        var imageType = _firmwareMutator.Convert(deviceType);

        // A pinned auto-upgrade target wins when it is of the device's image type.
        var target = deviceRecord.FirmwareAutoUpgradeTarget;
        var deviceImageRecord = target != null && target.DeletionTimestamp == null && target.ImageType == imageType
            ? target
            : SelectDefaultOrLatest(await GetImagesAsync(imageType));
        if (deviceImageRecord == null)
        {
            _logger.LogWarning($"No firmware image exists for device of type {imageType} with Did: {did}");
            return null;
        }

        var deviceProfileConfig = _deviceRecordMutator.Convert(deviceRecord.DeviceProfile);
        if (deviceProfileConfig == null)
        {
            throw new DataIntegrityException($"Failed to get device profile configuration for device with Did: {did}");
        }

        // The download is pointed at the profile's upload server, an address the device can reach.
        var result = _firmwareMutator.Convert(deviceImageRecord);
        result.Latest = true;
        result.Uri = await BuildDownloadUriAsync(deviceProfileConfig.WGConfig.UploadServer, deviceProfileConfig.WGConfig.UploadServerPort, deviceImageRecord.ImageId);

        return result;
    }

    /// <summary>
    /// LTE modem firmware: among the LTE images, those whose hardware revisions name the device type
    /// (as "v700" or "WG-v700"), or that name none.
    /// </summary>
    public async Task<FirmwareDetails> GetDefaultFirmwareAsync(string deviceType)
    {
        var images = (await GetImagesAsync(DeviceImageType.LTE))
            .Where(x => FitsDeviceType(x, deviceType))
            .ToList();

        var deviceImageRecord = SelectDefaultOrLatest(images);
        if (deviceImageRecord == null)
        {
            _logger.LogWarning($"No LTE firmware image exists for device type {deviceType}");
            return null;
        }

        var result = _firmwareMutator.Convert(deviceImageRecord);
        result.Latest = true;
        result.Uri = await BuildDownloadUriAsync(null, null, deviceImageRecord.ImageId);

        return result;
    }

    public async Task<FirmwareDetails> GetFirmwareAsync(Guid firmwareId)
    {
        var imageId = firmwareId.ToString();
        var deviceImageRecord = await _entityRepositoryFactory
            .Create<DeviceImageRecord>()
            .FindAsync(x => x.ImageId == imageId && x.DeletionTimestamp == null);
        if (deviceImageRecord == null)
        {
            _logger.LogWarning($"No firmware image exists with id: {firmwareId}");
            return null;
        }

        var result = _firmwareMutator.Convert(deviceImageRecord);
        result.Latest = SelectDefaultOrLatest(await GetImagesAsync(deviceImageRecord.ImageType))?.Id == deviceImageRecord.Id;
        result.Uri = await BuildDownloadUriAsync(null, null, deviceImageRecord.ImageId);

        return result;
    }

    private async Task<IList<DeviceImageRecord>> GetImagesAsync(DeviceImageType imageType)
    {
        var images = await _entityRepositoryFactory
            .Create<DeviceImageRecord>()
            .GetAsync(x => x.ImageType == imageType && x.DeletionTimestamp == null);
        return images.ToList();
    }

    private static DeviceImageRecord SelectDefaultOrLatest(IList<DeviceImageRecord> images)
        => images.FirstOrDefault(x => x.IsDefault)
           ?? images.OrderByDescending(x => x.Id).FirstOrDefault();

    private static bool FitsDeviceType(DeviceImageRecord image, string deviceType)
    {
        if (string.IsNullOrWhiteSpace(image.HwRevisions))
        {
            return true;
        }

        return image.HwRevisions
            .Split(HwRevisionSeparators, StringSplitOptions.RemoveEmptyEntries)
            .Any(x => string.Equals(x, deviceType, StringComparison.OrdinalIgnoreCase)
                      || string.Equals(x, "WG-" + deviceType, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// A blank host or no port falls back to the stored public EMAPI address.
    /// </summary>
    private async Task<string> BuildDownloadUriAsync(string host, int? port, string imageId)
    {
        var publicUri = await _publicUriBuilder.BuildEmapiUriAsync(host, port);
        return $"https://{publicUri.Host}:{publicUri.Port}/api/firmware/{imageId}/download";
    }
}
