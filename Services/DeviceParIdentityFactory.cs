/*
 * Builds a fresh identity record for a device from two sequence values taken from the token
 * generator. It first removes every record already stored for that device, then stores the new
 * one. After a successful call the device therefore has exactly one record.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Data.Repositories;

namespace Minotor.Boundary.Services;

public class DeviceParIdentityFactory : IDeviceParIdentityFactory
{
    private readonly IIdentityTokenGenerator _identityTokenGenerator;
    private readonly IEntityRepository<DeviceParIdentityRecord> _deviceParIdentityRepository;

    public DeviceParIdentityFactory(
        IIdentityTokenGenerator identityTokenGenerator,
        EntityRepositoryFactory entityRepositoryFactory)
    {
        _identityTokenGenerator = identityTokenGenerator;
        _deviceParIdentityRepository = entityRepositoryFactory.Create<DeviceParIdentityRecord>();
    }

    public async Task<DeviceParIdentityRecord> CreateParIdentityTokenAsync(DeviceRecord device)
    {
        var idTokenValue = _identityTokenGenerator.GenerateNextIdentityToken();
        var idValue = _identityTokenGenerator.GenerateNextId();

        // Version starts at 0. UserId is null for vehicles; otherwise it is the assigned
        // operator's id, which is itself null when no operator is assigned.
        var deviceParIdentity = new DeviceParIdentityRecord(
            Id: idValue,
            Version: 0,
            IdentityToken: idTokenValue,
            DeviceId: device.Id,
            UserId: device.DeviceType.IsVehicle() ? null : device.AssignedOperator?.Id,
            GenerationTime: DateTime.UtcNow);

        // Ensure we only have one identity record per device by chance
        var matchingRecords = await _deviceParIdentityRepository.GetAsync(x => x.DeviceId == device.Id);
        // The delete and the create are both issued before the single SaveChangesAsync call below.
        await _deviceParIdentityRepository.DeleteRangeAsync(matchingRecords.ToList());

        var entry = await _deviceParIdentityRepository.CreateAsync(deviceParIdentity);
        await _deviceParIdentityRepository.SaveChangesAsync();
        return entry;
    }
}
