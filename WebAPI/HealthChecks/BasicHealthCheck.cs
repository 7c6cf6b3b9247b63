/*
 * Reports healthy on every call without probing any dependency, so it shows only that the process
 * can answer. Name and Route are constants used where the check is registered.
 */
using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace Minotor.Boundary.WebAPI.HealthChecks
{
    public class BasicHealthCheck : IHealthCheck
    {
        public const string Name = "Basic";
        public const string Route = "/health";

        public Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(HealthCheckResult.Healthy($"Dotnet Gateway is healthy"));
        }
    }
}
