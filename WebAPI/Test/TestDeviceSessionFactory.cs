/*
 * Test session factory that can replace the registration's id with one from a test provider before
 * delegating to the base factory. Each Create opens a new service scope and resolves the provider
 * there. The Device and Did values are carried over unchanged.
 */
using System;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WG;
using Microsoft.Extensions.DependencyInjection;

namespace Minotor.Boundary.WebAPI.Test
{
    public class TestDeviceSessionFactory : DeviceSessionFactory
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        public TestDeviceSessionFactory(IServiceScopeFactory serviceScopeFactory) : base(serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }
        public override DeviceSession Create(DeviceRegistration deviceRegistration)
        {
            // Because the scope is created on each call, the provider is resolved fresh every
            // time.
            var deviceIdProvider = _serviceScopeFactory.CreateScope().ServiceProvider.GetRequiredService<TestDeviceIdProvider>();
            // Guid.Empty here means no test id was supplied, and the registration is passed on
            // unchanged.
            var hasTestDeviceId = deviceIdProvider.GetDeviceId(deviceRegistration.Device) != Guid.Empty;

            // GetDeviceId is called a second time here, and only the first constructor argument
            // changes.
            return hasTestDeviceId ?
            base.Create(
                new DeviceRegistration(deviceIdProvider.GetDeviceId(deviceRegistration.Device), deviceRegistration.Device, deviceRegistration.Did)) :
            base.Create(deviceRegistration);
        }
    }
}
