using Minotor.Boundary.Agent;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services.Logging;
using System;
using System.Threading.Tasks;

namespace Minotor.Boundary.Services.WG;

/// <summary>
/// Officer preferences are kept by the Core server; they are passed to it through the agent by
/// the officer's numeric user id.
/// </summary>
public class OfficerService : IOfficerService
{
    private readonly EntityRepositoryFactory _entityRepositoryFactory;
    private readonly IAgentClient _agentClient;
    private readonly IOfficerDetailsCache _officerDetailsCache;
    private readonly IDeviceLogger<OfficerService> _logger;

    public OfficerService(
        EntityRepositoryFactory entityRepositoryFactory,
        IAgentClient agentClient,
        IOfficerDetailsCache officerDetailsCache,
        IDeviceLogger<OfficerService> logger)
    {
        _entityRepositoryFactory = entityRepositoryFactory;
        _agentClient = agentClient;
        _officerDetailsCache = officerDetailsCache;
        _logger = logger;
    }

    /// <summary>
    /// Throws when no user has the officer's uuid. Cached officer lists holding the officer are
    /// dropped once the agent has taken the preferences.
    /// </summary>
    public async Task UpdatePreferencesAsync(Guid officerId, DeviceType deviceType, string deviceSubType, string data)
    {
        _logger.LogInformation($"Updating preferences of officer: {officerId} for device type: {deviceType} and sub type: {deviceSubType} ...");

        var user = await _entityRepositoryFactory.CreateUserRepository().FindAsync(x => x.Uuid == officerId);
        if (user == null)
        {
            throw new DataIntegrityException($"No officer found by uuid: {officerId}");
        }

        await _agentClient.UpdateOfficerPreferences(user.Id, deviceType, deviceSubType, data);

        _officerDetailsCache.InvalidateUser(officerId);
    }
}
