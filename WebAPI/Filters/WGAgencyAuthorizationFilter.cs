/*
 * When configuration enforces agency IDs, rejects requests whose X-WG-Tenant-Id header does not
 * hold the agency ID from the settings provider. With enforcement off, or with a matching GUID,
 * the filter leaves context.Result unset and the request proceeds. Every other case ends with a
 * ForbidResult.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Configuration;
using Minotor.Boundary.DeviceConfig;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Filters
{
    public class WGAgencyAuthorizationFilter : IAsyncAuthorizationFilter {
        public const string HeaderNameAgencyId = "X-WG-Tenant-Id";

        private readonly Configuration.Configuration _configuration;

        private readonly ISettingsProvider _settingsProvider;

        private readonly ILogger<WGAgencyAuthorizationFilter> _logger;

        public WGAgencyAuthorizationFilter(Configuration.Configuration configuration, ISettingsProvider settingsProvider, ILogger<WGAgencyAuthorizationFilter> logger) {
            _configuration = configuration;
            _settingsProvider = settingsProvider;
            _logger = logger;
        }

        public async Task OnAuthorizationAsync(AuthorizationFilterContext context) {
            if (!_configuration.EMAPI.AgencyIdEnforced) {
                _logger.LogDebug("No Agency ID validation enforced");
                return;
            }

            var agencyIdValue = context.HttpContext.Request.Headers[HeaderNameAgencyId];

            // A missing header, or one with several values, fails to parse, because StringValues
            // converts to null or to a comma-joined string; either goes to the invalid branch.
            if (Guid.TryParse(agencyIdValue, out var agencyId)) {
                var agencyIdFromSettings = await _settingsProvider.GetAgencyIdAsync();
                if (agencyId == agencyIdFromSettings) {
                    _logger.LogDebug("Agency ID is valid");
                    return;
                }
                _logger.LogError($"Agency ID does not match: {agencyId}");
            } else {
                _logger.LogError("Agency ID is invalid or undefined: " + agencyIdValue);
            }

            // Reached from both failure branches; setting Result short-circuits the rest of the
            // pipeline.
            context.Result = new ForbidResult();
        }
    }
}
