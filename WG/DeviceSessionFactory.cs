using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WG
{
    /// <summary>
    /// Builds device sessions together with their per-session command controllers
    /// </summary>
    public class DeviceSessionFactory
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public DeviceSessionFactory(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public virtual DeviceSession Create(DeviceRegistration deviceRegistration)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var serviceProvider = scope.ServiceProvider;
            // The controllers hold the pending command of this session only, so each session gets its own.
            return new DeviceSession(
                deviceRegistration,
                new LiveStreamingCommandController(serviceProvider.GetRequiredService<IDeviceLogger<LiveStreamingCommandController>>()),
                new RatfCreateCommandController(),
                new RatfIntervalsCommandController(),
                serviceProvider.GetRequiredService<ILogger<DeviceSession>>());
        }
    }
}
