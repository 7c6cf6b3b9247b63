/*
 * Turns exceptions thrown by M500 controllers into JSON BaseResponse results. CanHandle limits the
 * filter to controllers derived from the M500 ControllerBase. For each of those exceptions,
 * HandleException chooses a status code and an error envelope based on the exception type. It
 * returns that result together with a log text for ExceptionFilterBase, which is built with the
 * logger. The serializer is used only for those log texts.
 */
using System;
using System.Linq;
using System.Net;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Validation;
using Minotor.Boundary.WebAPI.Controllers.M500;
using Minotor.Boundary.WebAPI.Exceptions;
using Minotor.Boundary.WebAPI.Models.M500;
using Minotor.Boundary.WebAPI.Validators;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.WebAPI.Filters
{
    public class M500ExceptionFilter : ExceptionFilterBase
    {
        /// <summary>
        /// Used only to build log messages; response bodies are left to the ObjectResult
        /// formatters.
        /// </summary>
        private readonly IJsonSerializer _jsonSerializer;

        public M500ExceptionFilter(IJsonSerializer jsonSerializer, ILogger<M500ExceptionFilter> logger) : base(logger)
        {
            _jsonSerializer = jsonSerializer;
        }

        /// <summary>
        /// IsAssignableFrom is true for the M500 ControllerBase itself and any subclass such as
        /// ConfigurationsController, and false for every other controller type.
        /// </summary>
        protected override bool CanHandle(Type controllerType)
        {
            return typeof(Controllers.M500.ControllerBase).IsAssignableFrom(controllerType);
        }

        protected override (IActionResult actionResult, string logMessage) HandleException(Exception exception, Type controllerType)
        {
            ObjectResult actionResult;
            string errorMessage;

            // Cases are tested from top to bottom. M500ResponseException must stay above
            // HttpResponseException, its base type, or its prepared body would no longer be
            // returned; C# also rejects a case that an earlier one already covers.
            switch (exception)
            {
                // Returns 501 with Status Failure, and the exception message becomes both the
                // error text and the log text.
                case NotImplementedException:
                    actionResult = CreateObjectResult(exception, Status.Failure, HttpStatusCode.NotImplemented);
                    errorMessage = exception.Message;
                    break;
                // Each validation error becomes one Error entry, with its Target as the Code,
                // returned under HTTP 500. These entries leave Error.Status at 0.
                case ValidationException validationException:
                    actionResult = new ObjectResult(new BaseResponse
                    {
                        Status = Status.Error,
                        Errors = validationException.Errors.Select(x => new Error
                        {
                            Message = x.Message,
                            Code = x.Target
                        }).ToArray()
                    })
                    {
                        StatusCode = 500
                    };
                    // The log gets the whole error list serialized to JSON, not just one message.
                    errorMessage = _jsonSerializer.Serialize(validationException.Errors);
                    break;
                // Returns 500 with Status Error, unlike the default case, which uses Failure.
                case ApplicationException:
                    actionResult = CreateObjectResult(exception, Status.Error, HttpStatusCode.InternalServerError);
                    errorMessage = exception.Message;
                    break;
                // The body is exactly the Value the exception was built with, and the HTTP status
                // is the code it carries. For example, M500ResponseException(404, "x") yields a
                // 404 whose Errors[0].Status is 404.
                case M500ResponseException responseException:
                    actionResult = new ObjectResult(responseException.Value)
                    {
                        StatusCode = responseException.StatusCode
                    };
                    errorMessage = _jsonSerializer.Serialize(responseException.Value);
                    break;
                // For other HttpResponseException types, the body is a generic envelope built from
                // the exception's Message and Source, and their Value appears only in the log.
                case HttpResponseException httpResponseException:
                    actionResult = CreateObjectResult(exception, Status.Error, httpResponseException.StatusCode);
                    errorMessage = _jsonSerializer.Serialize(httpResponseException.Value);
                    break;
                // Each inner exception becomes one Error, with its Source as the Code, under HTTP
                // 500 and Status Failure. The log lists only the inner messages.
                case AggregateException aggregateException:
                    actionResult = new ObjectResult(new BaseResponse
                    {
                        Status = Status.Failure,
                        Errors = aggregateException.InnerExceptions.Select(x => new Error
                            {
                                Message = x.Message,
                                Code = x.Source
                            }).ToArray()
                    })
                    {
                        StatusCode = 500
                    };
                    errorMessage = _jsonSerializer.Serialize(aggregateException.InnerExceptions.Select(x => new
                    {
                        x.Message
                    }));
                    break;
                default:
                    actionResult = CreateObjectResult(exception, Status.Failure, HttpStatusCode.InternalServerError);
                    // When there is an inner exception, the log is a JSON object holding the outer
                    // and inner messages. Only one level of nesting is read; otherwise the plain
                    // message is logged.
                    errorMessage = exception.InnerException is { }
                        ? _jsonSerializer.Serialize(new
                        {
                            ExceptionMessage = exception.Message,
                            ExceptionInnerMessage = exception.InnerException.Message
                        })
                        : exception.Message;
                    break;
            }

            return (actionResult, errorMessage);
        }

        /// <summary>
        /// Builds a one-error envelope in which the same status code appears both in
        /// Errors[0].Status and as the HTTP status. For example, a NotImplementedException gives
        /// HTTP 501, Errors[0].Status 501 and Status Failure.
        /// </summary>
        private static ObjectResult CreateObjectResult(Exception exception, Status status, int statusCode)
        {
            var response = new BaseResponse
            {
                Status = status,
                Errors = new[]
                {
                    new Error
                    {
                        Message = exception.Message,
                        Code = exception.Source,
                        Status = statusCode
                    }
                }
            };
            return new ObjectResult(response)
            {
                StatusCode = statusCode
            };
        }

        private static ObjectResult CreateObjectResult(Exception exception, Status status,
            HttpStatusCode httpStatusCode)
        {
            // Casts the enum to its numeric code, so InternalServerError becomes 500.
            return CreateObjectResult(exception, status, (int)httpStatusCode);
        }
    }
}
