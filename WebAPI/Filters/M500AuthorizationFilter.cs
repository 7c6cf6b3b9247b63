/*
 * Authorization filter that forbids requests from devices with no registered session. It reads the
 * device serial number from the authenticated user's SerialNumber claim, asks the session registry
 * whether a session exists, and logs and forbids when one does not. When certificate validation is
 * disabled, every request passes without any check.
 */
using System;
using System.Linq;
using System.Security.Claims;
using Minotor.Boundary.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;
using Minotor.Boundary.WG;

namespace Minotor.Boundary.WebAPI.Filters
{
    public class M500AuthorizationFilter : IAuthorizationFilter
    {
        private readonly ICertificateValidator _certificateValidator;
        private readonly IDeviceSessionRegistry _deviceSessionRegistry;
        private readonly ILogger<M500AuthorizationFilter> _logger;

        public M500AuthorizationFilter(
            ICertificateValidator certificateValidator,
            IDeviceSessionRegistry deviceSessionRegistry,
            ILogger<M500AuthorizationFilter> logger)
        {
            _certificateValidator = certificateValidator;
            _deviceSessionRegistry = deviceSessionRegistry;
            _logger = logger;
        }

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            // The check is bypassed entirely here, so no claim is read and no registry lookup
            // happens.
            if (_certificateValidator.ValidationDisabled)
                return;

            // Single throws InvalidOperationException when the user has no SerialNumber claim or
            // more than one, so authentication must supply exactly one such claim.
            var serial = context.HttpContext.User.Claims
                .Single(x => x.Type == ClaimTypes.SerialNumber).Value;

            var authorized = _deviceSessionRegistry.HasDeviceSession(serial, null);

            if (authorized)
                return;

            _logger.LogWarning($"Device with s/n '{serial}' is not registered -> rejecting request...");
            // Setting context.Result short-circuits the pipeline, so the action does not run, and
            // ForbidResult hands the response to the authentication scheme's forbid handling.
            context.Result = new ForbidResult();
        }
    }
}
