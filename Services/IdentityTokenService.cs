/*
 * Returns a device's identity token as eight hex digits, reusing the stored record when it still
 * fits and otherwise creating a new one through the factory. Zero stored records, or more than
 * one, lead to a new record. With exactly one record, vehicles always reuse it. Other devices
 * reuse it only while its user matches the current assigned operator, and they get null when no
 * operator is assigned. Any exception is logged and replaced by the fixed string "FFFFFFFF".
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Data.Repositories;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services;

public class IdentityTokenService : IIdentityTokenService
{
    private readonly ILogger<IdentityTokenService> _logger;
    private readonly IEntityRepository<DeviceParIdentityRecord> _deviceParIdentityRepository;
    private readonly IDeviceParIdentityFactory _deviceParIdentityFactory;

    public IdentityTokenService(
        EntityRepositoryFactory entityRepositoryFactory,
        ILogger<IdentityTokenService> logger,
        IDeviceParIdentityFactory deviceParIdentityFactory)
    {
        _deviceParIdentityRepository = entityRepositoryFactory.Create<DeviceParIdentityRecord>();
        _logger = logger;
        _deviceParIdentityFactory = deviceParIdentityFactory;
    }

    public async Task<string> GetOrCreateParIdentityTokenAsync(DeviceRecord device)
    {
        try
        {
            return await this.CreateParIdentityTokenIfNeed(device);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error generating identity token for deviceId: {DeviceId}", device.Id);
            return "FFFFFFFF";
        }
    }

    private async Task<string> CreateParIdentityTokenIfNeed(DeviceRecord device)
    {
        // Materialised once so that the count check and the index below work on the same result.
        var existingRecords = (await _deviceParIdentityRepository.GetAsync(x => x.DeviceId == device.Id)).ToArray();
        switch (existingRecords.Length)
        {
            case 0:
                _logger.LogWarning("No device par identity records found for deviceId: {DeviceId}. Generating new identity token.", device.Id);
                return await this.CreateAndFormatToken(device);
            // The factory deletes all of these records before storing the new one, so the next
            // lookup finds exactly one.
            case > 1:
                _logger.LogWarning("Multiple records found for deviceId: {DeviceId}, but only one is expected. Generating new identity token.", device.Id);
                return await this.CreateAndFormatToken(device);
            default:
                var existingRecord = existingRecords[0];
                return await this.HandleExistingTokenRecord(device, existingRecord);
        }
    }

    private async Task<string> HandleExistingTokenRecord(DeviceRecord device, DeviceParIdentityRecord existingRecord)
    {
        if (device.DeviceType.IsVehicle())
        {
            return FormatToken(existingRecord);
        }

        return await this.HandleBwcDeviceToken(device, existingRecord);
    }

    private async Task<string> HandleBwcDeviceToken(DeviceRecord device, DeviceParIdentityRecord existingRecord)
    {
        var assignedOperatorId = device.AssignedOperator?.Id;
        // Returns null and leaves the existing record untouched.
        if (assignedOperatorId == null)
        {
            return null;
        }

        if (!HasUserChanged(existingRecord, assignedOperatorId.Value))
        {
            return FormatToken(existingRecord);
        }

        _logger.LogInformation("Assigned user for deviceId: {DeviceId} has changed. Generating new identity token.", device.Id);
        return await this.CreateAndFormatToken(device);
    }

    /// <summary>
    /// A record whose UserId is null never equals an operator id, so it counts as changed.
    /// </summary>
    private static bool HasUserChanged(DeviceParIdentityRecord existingRecord, long assignedOperatorId)
    {
        return existingRecord.UserId != assignedOperatorId;
    }

    private async Task<string> CreateAndFormatToken(DeviceRecord device)
    {
        // As for an existing record: a body-worn device with no assigned operator gets no token.
        if (!device.DeviceType.IsVehicle() && device.AssignedOperator == null)
        {
            return null;
        }

        var record = await _deviceParIdentityFactory.CreateParIdentityTokenAsync(device);
        return FormatToken(record);
    }

    private static string FormatToken(DeviceParIdentityRecord record)
    {
        // X8 gives uppercase hex padded to eight digits, e.g. 255 becomes "000000FF"; a negative
        // int prints its two's complement, e.g. -1 becomes "FFFFFFFF".
        return $"{record.IdentityToken:X8}";
    }
}
