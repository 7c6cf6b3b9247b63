/*
 * Handles an error of a given ErrorType, described by an exception or a message; HandleError is a
 * settable callback taking an int.
 */
using System;
using System.Threading.Tasks;

namespace Minotor.Boundary.Services;

public interface IApplicationErrorHandler
{
    Action<int> HandleError { get; set; }

    Task HandleAsync(ErrorType errorType, Exception exception = null);

    Task HandleAsync(ErrorType errorType, string errorMessage);
}
