/*
 * Test device-id source that takes the id from the current request's deviceId query parameter
 * rather than from the device passed in.
 */
using System;
using Minotor.Boundary.Clients;
using Minotor.Boundary.Domain.WG;
using Microsoft.AspNetCore.Http;

namespace Minotor.Boundary.WebAPI.Test
{
    public class TestDeviceIdProvider : IDeviceIdProvider
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        public TestDeviceIdProvider(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public Guid GetDeviceId(Device device)
        {
            // Returns Guid.Empty when there is no current HTTP context, or when the parameter is
            // missing or not a valid Guid, for example ?deviceId=abc.
            if (_httpContextAccessor.HttpContext == null
                || !Guid.TryParse(_httpContextAccessor.HttpContext.Request.Query["deviceId"], out var deviceId))
            {
                return Guid.Empty;
            }

            return deviceId;
        }
    }
}
