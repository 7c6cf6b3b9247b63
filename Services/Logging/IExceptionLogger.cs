using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services.Logging;

/// <summary>
/// Logger for application-level failures; the logging extension methods give its LogCritical
/// forms.
/// </summary>
public interface IExceptionLogger<out T> : ILogger<T>
{
}
