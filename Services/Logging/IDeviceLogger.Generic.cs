/*
 * Combines IDeviceLogger with ILogger<T>, so each consumer gets its own log category.
 */
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services.Logging;

public interface IDeviceLogger<out T> : IDeviceLogger, ILogger<T>
{
}
