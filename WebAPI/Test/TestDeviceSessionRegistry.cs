/*
 * Test registry that builds its base DeviceSessionRegistry with a TestDeviceSessionFactory, which
 * is resolved from a newly created service scope during construction, so that sessions come from
 * the test factory.
 */
using Minotor.Boundary.WG;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Test
{
    public class TestDeviceSessionRegistry : DeviceSessionRegistry
    {
        public TestDeviceSessionRegistry(IServiceScopeFactory serviceScopeFactory, ILogger<DeviceSessionRegistry> logger) : base(GetDeviceSessionFactory(serviceScopeFactory), logger)
        {
        }

        private static DeviceSessionFactory GetDeviceSessionFactory(IServiceScopeFactory serviceScopeFactory)
        {
            return serviceScopeFactory.CreateScope().ServiceProvider.GetRequiredService<TestDeviceSessionFactory>();
        }
    }
}
