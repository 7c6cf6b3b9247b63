/*
 * Turns exceptions thrown by EMAPI controller actions into BaseResponse results. The base filter
 * calls CanHandle with the controller type, and for a match it calls HandleException.
 * HandleException picks an HTTP status, a Status value and an error list by exception type, and
 * also returns a text for the log. Most cases go through CreateObjectResult, which wraps the
 * exception's message and source in a single Error. Validation and aggregate exceptions list one
 * Error per inner item, and EmapiResponseException returns its embedded model as it is.
 */
using System;
using System.Linq;
using System.Net;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Validation;
using Minotor.Boundary.WebAPI.Exceptions;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Filters
{
    public class EmapiExceptionFilter : ExceptionFilterBase
    {
        private readonly IJsonSerializer _jsonSerializer;

        public EmapiExceptionFilter(IJsonSerializer jsonSerializer, ILogger<EmapiExceptionFilter> logger) : base(logger)
        {
            _jsonSerializer = jsonSerializer;
        }

        protected override bool CanHandle(Type controllerType)
        {
            // Matches Controllers.EMAPI.Base.ControllerBase and every controller derived from it;
            // other controllers are left to other filters.
            return typeof(Controllers.EMAPI.Base.ControllerBase).IsAssignableFrom(controllerType);
        }

        protected override (IActionResult actionResult, string logMessage) HandleException(Exception exception, Type controllerType)
        {
            IActionResult result;
            string errorMessage;

            // Cases are tested top to bottom and the first matching type wins.
            switch (exception)
            {
                case NotImplementedException _:
                    result = CreateObjectResult(exception, Status.Failure, HttpStatusCode.NotImplemented);
                    errorMessage = exception.Message;
                    break;
                // Each validation error becomes an Error with its Target as Code. The response
                // status is 500, and the log gets the errors serialised as JSON.
                case ValidationException vex:
                {
                    var emapiErrorResponse = new BaseResponse
                    {
                        Status = Status.Error,
                        Errors = vex.Errors.Select(x => new Error { Message = x.Message, Code = x.Target }).ToArray()
                    };
                    result = new ObjectResult(emapiErrorResponse) { StatusCode = 500 };
                    errorMessage = _jsonSerializer.Serialize(vex.Errors);
                    break;
                }
                case ApplicationException _:
                    result = CreateObjectResult(exception, Status.Error, HttpStatusCode.InternalServerError);
                    errorMessage = exception.Message;
                    break;
                // Must stay above the HttpResponseException case, since EmapiResponseException
                // derives from it; here the embedded EMAPI model and status code are returned
                // unchanged.
                case EmapiResponseException rex:
                    result = new ObjectResult(rex.Value)
                    {
                        StatusCode = rex.StatusCode
                    };
                    errorMessage = _jsonSerializer.Serialize(rex.Value);
                    break;
                // The response body is built from the exception's Message and Source, while
                // hrex.Value only goes into the log text, serialised.
                case HttpResponseException hrex:
                    result = CreateObjectResult(exception, Status.Error, hrex.StatusCode);
                    errorMessage = _jsonSerializer.Serialize(hrex.Value);
                    break;
                case AggregateException aex:
                {
                    var emapiErrorResponse = new BaseResponse
                    {
                        Status = Status.Failure,
                        Errors = aex.InnerExceptions.Select(x => new Error { Message = x.Message, Code = x.Source }).ToArray()
                    };
                    result = new ObjectResult(emapiErrorResponse) { StatusCode = 500 };
                    errorMessage = _jsonSerializer.Serialize(aex.InnerExceptions.Select(x => new { x.Message }));
                    break;
                }
                // When there is an inner exception, the log text is a serialised object holding
                // the outer and inner messages; otherwise it is the outer message alone.
                default:
                    result = CreateObjectResult(exception, Status.Failure, HttpStatusCode.InternalServerError);
                    errorMessage = exception.InnerException != null
                        ? _jsonSerializer.Serialize(new { exception.Message, InnerExceptionMessage = exception.InnerException.Message })
                        : exception.Message;
                    break;
            }

            return (result, errorMessage);
        }

        /// <summary>
        /// The status code goes both into the single Error and onto the HTTP response, e.g.
        /// HttpStatusCode.NotImplemented gives 501 in both places.
        /// </summary>
        private static ObjectResult CreateObjectResult(Exception exception, Status status, int statusCode)
        {
            var response = new BaseResponse
            {
                Status = status,
                Errors = new[] { new Error { Message = exception.Message, Code = exception.Source, Status = statusCode } }
            };

            return new ObjectResult(response) { StatusCode = statusCode };
        }

        private static ObjectResult CreateObjectResult(Exception exception, Status status, HttpStatusCode httpStatusCode)
        {
            return CreateObjectResult(exception, status, (int)httpStatusCode);
        }
    }
}
