using System;
using Minotor.Boundary.WebAPI.Controllers;
using Minotor.Boundary.WebAPI.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Filters
{
    /// <summary>
    /// Filter that handles standard .NET API exceptions for non-EMAPI handlers.
    /// </summary>
    public class GeneralExceptionFilter : ExceptionFilterBase
    {
        public GeneralExceptionFilter(ILogger<GeneralExceptionFilter> logger) : base(logger)
        {
        }

        /// <summary>
        /// This is an exact type match, so subclasses of CoreController are not handled here.
        /// </summary>
        protected override bool CanHandle(Type controllerType)
        {
            // Apply to the WG Boundary Service endpoints only, would use a base class here if the other routes used
            // general controllers
            return controllerType == typeof(CoreController);
        }

        /// <summary>
        /// Always returns 500 with ErrorCode Undefined. ErrorKey and ErrorArgs are filled only for
        /// ApplicationException and are null for every other exception.
        /// </summary>
        protected override (IActionResult actionResult, string logMessage) HandleException(Exception exception, Type controllerType)
        {
            var errorMessage = exception.Message;
            var errorKey = default(string);
            var errorArgs = default(string[]);

            var appException = exception as ApplicationException;

            if (appException != null) {
                errorKey = appException.ErrorKey;
                errorArgs = appException.ErrorArgs;
            }

            var result = new ObjectResult(new GeneralErrorModel
            {
                ErrorCode = GeneralErrorCode.Undefined,
                ErrorMessage = errorMessage,
                ErrorKey = errorKey,
                ErrorArgs = errorArgs
            }) { StatusCode = 500 };

            return (result, errorMessage);
        }
    }
}
