/*
 * Logger that prefixes each message with the serial number from the request's client certificate.
 * The serial number is read once, in the constructor. Each LogX method runs its message through
 * Format, which fills _messageFormat with the serial number and the message. The result and the
 * args then go to the wrapped ILogger. BeginScope, IsEnabled and the raw Log method pass straight
 * through with no prefix.
 */
using System;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.WebAPI.Auth;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Logging
{
    public class DeviceLogger<T> : IDeviceLogger<T>, IExceptionLogger<T>
    {
        /// <summary>
        /// Null when there is no client certificate; messages are then logged without a prefix.
        /// </summary>
        private readonly string _serialNumber;
        private readonly ILogger _logger;
        /// <summary>
        /// Composite format string: {0} receives the serial number and {1} the message.
        /// </summary>
        private readonly string _messageFormat;

        public DeviceLogger(IClientCertificateAccessor certificateAccessor, ILogger<T> logger, string messageFormat = "[{0}] {1}")
        {
            _serialNumber = certificateAccessor.Certificate?.ParseSerialNumber();
            _logger = logger;
            _messageFormat = messageFormat;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return _logger.BeginScope(state);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return _logger.IsEnabled(logLevel);
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            _logger.Log(logLevel, eventId, state, exception, formatter);
        }

        public void LogTrace(string message, params object[] args)
        {
            _logger.LogTrace(Format(message), args);
        }

        public void LogTrace(Exception exception, string message, params object[] args)
        {
            _logger.LogTrace(exception, Format(exception, message), args);
        }

        public void LogDebug(string message, params object[] args)
        {
            _logger.LogDebug(Format(message), args);
        }

        public void LogDebug(Exception exception, string message, params object[] args)
        {
            _logger.LogDebug(exception, Format(exception, message), args);
        }

        public void LogInformation(string message, params object[] args)
        {
            _logger.LogInformation(Format(message), args);
        }

        public void LogInformation(Exception exception, string message, params object[] args)
        {
            _logger.LogInformation(exception, Format(exception, message), args);
        }

        public void LogWarning(string message, params object[] args)
        {
            _logger.LogWarning(Format(message), args);
        }

        public void LogWarning(Exception exception, string message, params object[] args)
        {
            _logger.LogWarning(exception, Format(exception, message), args);
        }

        public void LogError(string message, params object[] args)
        {
            _logger.LogError(Format(message), args);
        }

        public void LogError(Exception exception, string message, params object[] args)
        {
            _logger.LogError(exception, Format(exception, message), args);
        }

        public void LogCritical(string message, params object[] args)
        {
            _logger.LogCritical(Format(message), args);
        }

        public void LogCritical(Exception exception, string message, params object[] args)
        {
            _logger.LogCritical(exception, Format(exception, message), args);
        }

        /// <summary>
        /// A null message falls back to the exception's message, so LogError(ex, null) still writes
        /// ex.Message.
        /// </summary>
        private string Format(Exception exception, string message)
        {
            return Format(message ?? exception?.Message);
        }

        private string Format(string message)
        {
            // A message that is still null becomes empty, so only the prefix is written, e.g.
            // "[SN1] ".
            message ??= string.Empty;
            // With the default format and serial number SN1, "Connected {Id}" becomes "[SN1]
            // Connected {Id}". The message goes in as a format argument, so its placeholders
            // survive for the wrapped logger to fill from args.
            return _serialNumber == null
                ? message
                : string.Format(_messageFormat, _serialNumber, message);
        }
    }
}
