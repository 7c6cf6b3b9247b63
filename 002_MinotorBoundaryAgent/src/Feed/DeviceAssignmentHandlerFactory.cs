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
    /// Two device types map to each handler. Any other type throws AgentException, which surfaces
    /// in GetAssign as a failed command.
    /// </summary>
    public virtual IDeviceAssignmentHandler Create(DeviceType deviceType)
    {
        var scope = _serviceScopeFactory.CreateScope();

        switch (deviceType)
        {
            case DeviceType.VehicleGateway:
            case DeviceType.VehicleGatewayPss3:
                return scope.ServiceProvider.GetRequiredService<VehicleAssignmentHandler>();
                
            case DeviceType.BwcVioSystem:
            case DeviceType.BwcPss3:
                return scope.ServiceProvider.GetRequiredService<BwcAssignmentHandler>();

            default:
                throw new AgentException($"Unsupported device type: {deviceType}");
        }
    }
}
}
