using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services.Logging;
using Microsoft.Extensions.DependencyInjection;

namespace Minotor.Boundary.Agent.Feed
{
public class DeviceAssignmentHandlerFactory
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public DeviceAssignmentHandlerFactory(IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    /// <summary>
    /// Vehicle kinds map to one handler and body-worn kinds to the other. Any other type throws
    /// AgentException, which surfaces in GetAssign as a failed command.
    /// </summary>
    public virtual IDeviceAssignmentHandler Create(DeviceType deviceType)
    {
        var scope = _serviceScopeFactory.CreateScope();

        switch (deviceType)
        {
            case DeviceType.m500:
            case DeviceType.m500WP:
            case DeviceType.m500e:
                return scope.ServiceProvider.GetRequiredService<VehicleAssignmentHandler>();
                
            case DeviceType.v300:
            case DeviceType.v700:
            case DeviceType.svx:
                return scope.ServiceProvider.GetRequiredService<BwcAssignmentHandler>();

            default:
                throw new AgentException($"Unsupported device type: {deviceType}");
        }
    }
}
}
