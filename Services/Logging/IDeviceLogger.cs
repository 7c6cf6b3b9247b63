/*
 * Declares twelve logging helpers, a message form and an exception form for each of six levels, on
 * top of ILogger, so the standard ILogger calls still work as well.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services.Logging;

/// <summary>
/// A logger whose helpers prefix each message with the serial number of the calling device.
/// </summary>
public interface IDeviceLogger : ILogger
{
    /// <summary>
    /// Being instance methods, these bind ahead of the same-named ILogger extension methods when
    /// called through an IDeviceLogger variable; through a plain ILogger the extensions are used
    /// instead.
    /// </summary>
    void LogTrace(string message, params object[] args);
    void LogTrace(Exception exception, string message, params object[] args);
    void LogDebug(string message, params object[] args);
    void LogDebug(Exception exception, string message, params object[] args);
    void LogInformation(string message, params object[] args);
    void LogInformation(Exception exception, string message, params object[] args);
    void LogWarning(string message, params object[] args);
    void LogWarning(Exception exception, string message, params object[] args);
    void LogError(string message, params object[] args);
    void LogError(Exception exception, string message, params object[] args);
    void LogCritical(string message, params object[] args);
    void LogCritical(Exception exception, string message, params object[] args);
}
