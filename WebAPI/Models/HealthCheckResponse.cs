/*
 * Health check reply holding a single time value as a string.
 */
namespace Minotor.Boundary.WebAPI.Models;

public record HealthCheckResponse(string Time);
