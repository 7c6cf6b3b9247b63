/*
 * Builds the officer details sent to a device. It resolves a device configuration id to a Did,
 * loads that device's record, and takes the users or groups fetched for the device's assigned
 * operator with the DownloadNewPolicy permission. Each of them is converted for the device type
 * and the caller's sub type. When caching is on, the fetched list is kept in the officer-details
 * cache under the operator's uuid, so later requests for devices with the same operator skip the
 * user repository.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.DeviceConfig.Mutators;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.WG;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Minotor.Boundary.Services.WG;

public class ConfigurationService : IConfigurationService
{
    private readonly IDeviceResolver _deviceResolver;
    private readonly EntityRepositoryFactory _entityRepositoryFactory;
    private readonly IOfficerDetailsMutator _officerDetailsMutator;
    private readonly IOfficerDetailsCache _officerDetailsCache;
    private readonly IDeviceLogger<ConfigurationService> _logger;
    /// <summary>
    /// Off by default; when false, the cache is neither read nor written.
    /// </summary>
    private readonly bool _cachingEnabled;

    public ConfigurationService(
        IDeviceResolver deviceResolver,
        EntityRepositoryFactory entityRepositoryFactory,
        IOfficerDetailsMutator officerDetailsMutator,
        IOfficerDetailsCache officerDetailsCache,
        IDeviceLogger<ConfigurationService> logger,
        bool cachingEnabled = false)
    {
        _deviceResolver = deviceResolver;
        _entityRepositoryFactory = entityRepositoryFactory;
        _officerDetailsMutator = officerDetailsMutator;
        _logger = logger;
        _cachingEnabled = cachingEnabled;
        _officerDetailsCache = officerDetailsCache;
    }

    public async Task<IList<OfficerDetails>> GetOfficerDetailsAsync(Guid agencyId, Guid deviceConfigurationId, string deviceSubType)
    {
        _logger.LogInformation($"Retrieving Officer Details for {nameof(deviceConfigurationId)}: {deviceConfigurationId} and {nameof(deviceSubType)}: {deviceSubType}...");

        // An unresolvable configuration id is reported as a session problem, while a resolved Did
        // with no device record raises DataIntegrityException instead.
        var did = _deviceResolver.GetDidByDeviceConfigurationId(deviceConfigurationId);
        if (did == null)
        {
            throw new DeviceSessionException($"No device can be resolved by {nameof(deviceConfigurationId)}: {deviceConfigurationId}");
        }

        var device = await FetchDeviceAsync(did);
        if (device == null)
        {
            throw new DataIntegrityException($"No device found by Did: {did}");
        }

        // No users are fetched or cached for a device without an operator.
        if (device.AssignedOperator == null)
        {
            // return empty officer details
            return new List<OfficerDetails>();
        }

        // The cache is keyed by the assigned operator's uuid. A null from the cache counts as a
        // miss, and so does caching being turned off.
        IList<UserOrGroupRecord> allUsers = null;
        if (_cachingEnabled)
        {
            allUsers = _officerDetailsCache.GetUsers(device.AssignedOperator.Uuid);
        }

        if (allUsers == null)
        {
            // After a miss the repository is queried and its result is handed to the cache even
            // when it is empty.
            allUsers = await FetchUsersAsync(device.AssignedOperator.Uuid);
            if (_cachingEnabled)
            {
                _officerDetailsCache.CacheUsers(device.AssignedOperator.Uuid, allUsers);
            }
        }

        // Conversion runs on every call, including cache hits, so the cached value is the raw user
        // list, not converted details.
        return allUsers
            .Select(x => _officerDetailsMutator.Convert(x, device.DeviceType, deviceSubType, false))
            .ToArray();
    }

    private Task<DeviceRecord> FetchDeviceAsync(string did)
    {
        var deviceRepository = _entityRepositoryFactory.CreateDeviceRepository();
        return deviceRepository.GetDeviceAsync(did);
    }

    private async Task<IList<UserOrGroupRecord>> FetchUsersAsync(Guid assignedOperatorUuid)
    {
        var userRepository = _entityRepositoryFactory.CreateUserRepository();
        // ToArray materialises the repository result once, so the same list can be cached and
        // enumerated again.
        return (await userRepository.GetByPrincipalAndPermissionAsync(assignedOperatorUuid, Permission.DownloadNewPolicy)).ToArray();
    }
}
