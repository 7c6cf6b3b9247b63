/*
 * Logs a critical failure, may send a notification, then turns the error type into an integer code
 * and passes it to a handler that by default ends the process with that code. Both HandleAsync
 * overloads log at critical level, build a details string and pass it to NotifyAndHandleAsync. A
 * notification is sent only for types in the list given at construction. If sending fails, the
 * error is logged and swallowed, so the exit step still runs. Assigning HandleError replaces the
 * default exit with any other action on the code.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Minotor.Boundary.Services.Logging;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.Services;

public class CriticalApplicationErrorHandler : IApplicationErrorHandler
{
    private readonly IErrorNotifier _errorNotifier;
    private readonly IErrorTypeMapper<int> _errorTypeMapper;
    private readonly IExceptionLogger<CriticalApplicationErrorHandler> _logger;
    /// <summary>
    /// Filled from the params argument; an empty list means no error type is ever notified.
    /// </summary>
    private readonly ErrorType[] _notifiableErrorTypes;
    private Action<int> _customErrorHandler;

    public CriticalApplicationErrorHandler(
        IErrorNotifier errorNotifier,
        IErrorTypeMapper<int> errorTypeMapper,
        IExceptionLogger<CriticalApplicationErrorHandler> logger,
        params ErrorType[] notifiableErrorTypes)
    {
        _errorNotifier = errorNotifier;
        _errorTypeMapper = errorTypeMapper;
        _logger = logger;
        _notifiableErrorTypes = notifiableErrorTypes;
    }

    public Action<int> HandleError
    {
        // Builds the default exit lambda whenever no custom handler is set, so assigning null
        // brings back the exit behaviour.
        get => _customErrorHandler ?? (errorCode => Environment.Exit(errorCode));
        set => _customErrorHandler = value;
    }

    public Task HandleAsync(ErrorType errorType, Exception exception = null)
    {
        string errorDetails;
        if (exception != null)
        {
            _logger.LogCritical(
                exception,
                $"Critical failure of type {errorType}: {exception.Message} -> exiting application...");
            errorDetails = exception.Message;
        }
        else
        {
            _logger.LogCritical($"Critical failure of type {errorType} -> exiting application...");
            // Without an exception there is no message to pass on, so the notifier gets a generic
            // text naming only the error type.
            errorDetails = $"Error of type {errorType} occurred";
        }

        return this.NotifyAndHandleAsync(errorType, errorDetails);
    }

    public Task HandleAsync(ErrorType errorType, string errorMessage)
    {
        _logger.LogCritical($"Critical failure of type {errorType}: {errorMessage} -> exiting application...");
        return this.NotifyAndHandleAsync(errorType, errorMessage);
    }

    private async Task NotifyAndHandleAsync(ErrorType errorType, string errorDetails)
    {
        if (_notifiableErrorTypes.Contains(errorType))
        {
            try
            {
                await _errorNotifier.NotifyAsync(errorType, errorDetails);
            }
            catch (Exception ex)
            {
                // Catching here keeps the HandleError call below reachable when the notifier
                // throws.
                _logger.LogError(ex, $"Unable to send notification of {errorType}: {ex.Message}");
            }
        }

        // Runs for every error type, also when the notification failed; only the notification
        // step depends on the notifiable list.
        this.HandleError(_errorTypeMapper.Map(errorType));
    }
}
