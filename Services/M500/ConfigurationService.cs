/*
 * Builds the officer details sent for a device configuration. The user and group records with view
 * permission on that configuration come from the per-configuration cache when caching is enabled,
 * and otherwise from the repository. Each record is then converted for the requested device type
 * and sub-type. Caching is off by default, and in that case the cache is neither read nor written.
 */
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.M500;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.M500.Mutators;

namespace Minotor.Boundary.Services.M500;

/// <inheritdoc />
public class ConfigurationService: IConfigurationService
{
    private readonly IUserRepository _userRepository;
    private readonly IConfigurationMutator _configurationMutator;
    private readonly IOfficerDetailsCache _officerDetailsCache;
    private readonly IDeviceLogger<ConfigurationService> _logger;

    /// <summary>
    /// When false, GetOfficerDetailsAsync and FetchUsers skip the cache entirely.
    /// </summary>
    private readonly bool _cachingEnabled;

    public ConfigurationService(
        IUserRepository userRepository,
        IConfigurationMutator configurationMutator,
        IOfficerDetailsCache officerDetailsCache,
        IDeviceLogger<ConfigurationService> logger,
        bool cachingEnabled = false)
    {
        _userRepository = userRepository;
        _configurationMutator = configurationMutator;
        _logger = logger;
        _cachingEnabled = cachingEnabled;
        _officerDetailsCache = officerDetailsCache;
    }

    /// <inheritdoc />
    public async Task<IList<OfficerDetails>> GetOfficerDetailsAsync(
        Guid agencyId,
        Guid deviceConfigurationId,
        DeviceType deviceType,
        string deviceSubType)
    {
        _logger.LogInformation($"Retrieving Officer Details for {nameof(deviceConfigurationId)}: {deviceConfigurationId}, {nameof(deviceType)}: {deviceType} and {nameof(deviceSubType)}: {deviceSubType}...");
        
        IList<UserOrGroupRecord>? users = null;

        if (_cachingEnabled)
        {
            users = _officerDetailsCache.GetUsers(deviceConfigurationId);
        }

        // Only null counts as a cache miss, so a cached empty list is returned as an empty result
        // without going to the repository.
        if (users == null)
        {
            users = await FetchUsers(deviceConfigurationId);
        }
        
        return users
            .Select(x => _configurationMutator.Convert(x, deviceType, deviceSubType))
            .ToArray();
    }

    private async Task<IList<UserOrGroupRecord>> FetchUsers(Guid deviceConfigurationId)
    {
        var users = await _userRepository.GetByPrincipalAndPermissionAsync(deviceConfigurationId, Permission.VIEW_DEVICE_USERS_AND_GROUPS);
        // The records are materialised once, so the cache stores a fixed array rather than a query
        // that could be enumerated again.
        var result = users.ToArray();
        
        if (_cachingEnabled)
        {
            // The repository result is cached under the configuration id that it was fetched for.
            _officerDetailsCache.CacheUsers(deviceConfigurationId, result);
        }

        return result;
    }
}
