/*
 * Turns the UUID references in an assignment info into database ids and returns them as a
 * RoamingProfiles, or null if any referenced record is not found. The device profile is required,
 * while the operator, default owner, wifi profile and vehicle network profile are looked up only
 * when their UUID is set. Lookups run one after another inside a per-call service scope, and the
 * first unknown UUID logs a warning and ends the call.
 */
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Services.Logging;
using Microsoft.Extensions.DependencyInjection;

namespace Minotor.Boundary.WG;

/// <summary>
/// Holds no state besides the scope factory, so each call gets its logger and repositories from its
/// own scope.
/// </summary>
public class AssignmentInfoResolver : IAssignmentInfoResolver
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public AssignmentInfoResolver(IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task<RoamingProfiles?> FindRoamingProfilesAsync(AssignmentInfoBase assignmentInfo)
    {
        // The scope is created per call so the repository factory and logger are resolved fresh
        // for each lookup, and disposed with them when the lookup ends.
        using var serviceScope = _serviceScopeFactory.CreateScope();

        // Results are used without a null check, so both services must be registered in the
        // container.
        var logger = serviceScope.ServiceProvider.GetService<IDeviceLogger<AssignmentInfoResolver>>();
        var entityRepositoryFactory = serviceScope.ServiceProvider.GetService<EntityRepositoryFactory>();

        // Unlike the other lookups, this one always runs, and a missing device profile stops
        // resolution before any other record is queried.
        var deviceProfile = await entityRepositoryFactory.Create<DeviceProfileRecord>()
            .FindAsync(dp => dp.Uuid == assignmentInfo.DeviceProfileUuid);
        if (deviceProfile == null)
        {
            logger.LogWarning(
                $"Incompatible assignment info, device profile {assignmentInfo.DeviceProfileUuid} unrecognised");
            return null;
        }

        // One user repository serves both the operator and default owner lookups, since both are
        // UserOrGroupRecord rows.
        var userRepository = entityRepositoryFactory.CreateUserRepository();

        UserOrGroupRecord? assignedOperator = null;
        // A null UUID means "not assigned" and leaves the id null, but a set UUID with no matching
        // record makes the whole assignment incompatible.
        if (assignmentInfo.AssignedOperatorUuid != null)
        {
            assignedOperator = await userRepository.FindAsync(ug => ug.Uuid == assignmentInfo.AssignedOperatorUuid);
            if (assignedOperator == null)
            {
                logger.LogWarning(
                    $"Incompatible assignment info, assigned operator {assignmentInfo.AssignedOperatorUuid} unrecognised");
                return null;
            }
        }

        UserOrGroupRecord? defaultOwner = null;
        if (assignmentInfo.DefaultOwnerUuid != null)
        {
            defaultOwner = await userRepository.FindAsync(ug => ug.Uuid == assignmentInfo.DefaultOwnerUuid);
            if (defaultOwner == null)
            {
                logger.LogWarning(
                    $"Incompatible assignment info, default owner {assignmentInfo.DefaultOwnerUuid} unrecognised");
                return null;
            }
        }

        WifiProfileRecord? wifiProfile = null;
        if (assignmentInfo.WifiProfileUuid != null)
        {
            wifiProfile = await entityRepositoryFactory.Create<WifiProfileRecord>().FindAsync(wp =>
                wp.Uuid == assignmentInfo.WifiProfileUuid);
            if (wifiProfile == null)
            {
                logger.LogWarning(
                    $"Incompatible assignment info, wifi profile {assignmentInfo.WifiProfileUuid} unrecognised");
                return null;
            }
        }

        VehicleNetworkProfileRecord? vehicleNetworkProfile = null;
        if (assignmentInfo.VehicleNetworkProfileUuid != null)
        {
            vehicleNetworkProfile = await entityRepositoryFactory.Create<VehicleNetworkProfileRecord>()
                .FindAsync(vnp => vnp.Uuid == assignmentInfo.VehicleNetworkProfileUuid);
            if (vehicleNetworkProfile == null)
            {
                logger.LogWarning(
                    $"Incompatible assignment info, vehicle network profile {assignmentInfo.VehicleNetworkProfileUuid} unrecognised");
                return null;
            }
        }

        // Unassigned optional records map to null ids; for example, an assignment with only a
        // device profile and wifi profile gives both ids, with operator, owner and vehicle network
        // ids null. The change time is copied straight from the assignment info, with no lookup.
        return new RoamingProfiles(deviceProfile.Id)
        {
            AssignedOperatorId = assignedOperator?.Id,
            AssignedOperatorUsername = assignedOperator?.Username,
            WifiProfileId = wifiProfile?.Id,
            DefaultOwnerId = defaultOwner?.Id,
            VehicleNetworkProfileId = vehicleNetworkProfile?.Id,
            VehicleConfigChangeTime = assignmentInfo.VehicleAssociationChangedTime
        };
    }
}
