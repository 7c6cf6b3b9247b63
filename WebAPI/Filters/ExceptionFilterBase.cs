/*
 * Base for filters that turn an action's exception into a response. OnActionExecuted runs after
 * the action. When the action threw and the subclass's CanHandle accepts the controller type,
 * HandleException supplies the result and a log text, and the error is logged. Marking the
 * exception handled makes MVC send that result instead of rethrowing.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Filters
{
    public abstract class ExceptionFilterBase : IActionFilter, IOrderedFilter
    {
        private readonly ILogger<ExceptionFilterBase> _logger;

        /// <summary>
        /// The higher the value here, the greater the chance that this exception filter will be run earlier
        /// in the pipeline.
        /// </summary>
        public int Order => 2147483637;

        protected ExceptionFilterBase(ILogger<ExceptionFilterBase> logger)
        {
            _logger = logger;
        }

        public void OnActionExecuting(ActionExecutingContext context)
        {
            // Do nothing
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
            var controllerType = context.Controller.GetType();

            // A null Exception means the action succeeded; a controller that the subclass declines
            // is left for any other filter.
            if (context.Exception == null || !CanHandle(controllerType))
                return;

            var (actionResult, logMessage) = HandleException(context.Exception, controllerType);
            _logger.LogError(context.Exception, $"Error occurred in controller {controllerType.Name}, action {context.ActionDescriptor.DisplayName}: {logMessage}");
            context.Result = actionResult;
            context.ExceptionHandled = true;
        }

        protected abstract bool CanHandle(Type controllerType);

        protected abstract (IActionResult actionResult, string logMessage) HandleException(Exception exception, Type controllerType);
    }
}
