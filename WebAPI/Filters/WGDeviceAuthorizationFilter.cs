/*
 * Authorises requests by the role claim set during client certificate authentication, unless
 * certificate validation is disabled. The device role passes only when the session registry holds
 * a session for the request's serial number claim. The "app" role passes only when app connections
 * are enabled in configuration, and any other role is forbidden. Allowed requests leave
 * context.Result unset; rejected ones get a ForbidResult.
 */
using System.Linq;
using System.Security.Claims;
using Minotor.Boundary.Configuration;
using Minotor.Boundary.Services;
using Minotor.Boundary.WG;
using Minotor.Boundary.WebAPI.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Filters
{
    public class WGDeviceAuthorizationFilter : IAuthorizationFilter
    {
        private readonly ICertificateValidator _certificateValidator;

        private readonly IDeviceSessionRegistry _deviceSessionRegistry;

        private readonly bool _allowAppConnections;

        private readonly ILogger<WGDeviceAuthorizationFilter> _logger;

        public WGDeviceAuthorizationFilter(ICertificateValidator certificateValidator, IDeviceSessionRegistry deviceSessionRegistry, Configuration.Configuration configuration, ILogger<WGDeviceAuthorizationFilter> logger)
        {
            _certificateValidator = certificateValidator;
            _deviceSessionRegistry = deviceSessionRegistry;
            // Read once at construction, so an existing instance does not see a later
            // configuration change.
            _allowAppConnections = configuration.EMAPI.WgAppConnectionsEnabled;
            _logger = logger;
        }

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            if (_certificateValidator.ValidationDisabled)
            {
                // Allow unauthenticated connections to continue
                return;
            }

            // Single throws when the principal has no role claim or more than one, so such a
            // request fails with an exception instead of being authorised.
            var connectionType = context.HttpContext.User.Claims.Single(x => x.Type == ClaimTypes.Role);

            switch (connectionType.Value)
            {
                case DeviceCertificateAuthenticationHandler.DeviceRole:
                    OnDeviceAuthorization(context);
                    break;
                case "app":
                    OnAppAuthorization(context);
                    break;
                default:
                    ForbidResult(context);
                    break;
            }
        }

        private void OnDeviceAuthorization(AuthorizationFilterContext context)
        {
            // Also Single: exactly one serial number claim must be present.
            var serialNumber = context.HttpContext.User.Claims.Single(x => x.Type == ClaimTypes.SerialNumber).Value;

            if (_deviceSessionRegistry.HasDeviceSession(serialNumber))
            {
                // Device has a confirmed session
                return;
            }

            // Device in non-functional state (has not completed enrolment)
            _logger.LogWarning("Device with s/n '" + serialNumber + "' is not registered -> rejecting request...");
            ForbidResult(context);
        }

        private void OnAppAuthorization(AuthorizationFilterContext context)
        {
            // When app connections are allowed, nothing is set, which lets the request through.
            if (!_allowAppConnections)
                ForbidResult(context);
        }

        private static void ForbidResult(AuthorizationFilterContext context)
        {
            context.Result = new ForbidResult();
        }
    }
}
