/*
 * Operator metadata made of a name and an optional display name.
 */
namespace Minotor.Boundary.Agent.Models;

public record DeviceOperatorMetadata(string Name, string? DisplayName = null);
