/*
 * Base for the M500 controllers, behind [Authorize]. It exposes the caller's serial-number claim,
 * the agency id from the header and the api-version query value, and builds results from the M500
 * response models. ExecuteWithProblemDetailsAsync runs an action's work and turns any exception
 * into an M500ResponseException with status 500 and a ProblemDetails body.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using Minotor.Boundary.M500.Messages;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Validation;
using Minotor.Boundary.WebAPI.Exceptions;
using Minotor.Boundary.WebAPI.Filters;
using Minotor.Boundary.WebAPI.Models.M500;
using Minotor.Boundary.WebAPI.Models.M500.Device;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using ProblemDetails = Minotor.Boundary.WebAPI.Models.M500.ProblemDetails;

namespace Minotor.Boundary.WebAPI.Controllers.M500
{
    [Authorize]
    public abstract class ControllerBase : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        protected readonly IJsonSerializer JsonSerializer;

        /// <summary>
        /// Null when User is null or holds no serial-number claim.
        /// </summary>
        protected string SerialNumber => User?.Claims.FirstOrDefault(x => x.Type == ClaimTypes.SerialNumber)?.Value;

        /// <summary>
        /// Throws when the agency header is missing or not a GUID.
        /// </summary>
        protected Guid AgencyId => Guid.Parse(Request.Headers[WGAgencyAuthorizationFilter.HeaderNameAgencyId]);
        protected string ApiVersion => Request.Query["api-version"];

        protected ControllerBase(IJsonSerializer jsonSerializer)
        {
            JsonSerializer = jsonSerializer;
        }

        /// <summary>
        /// Awaiting func inside the try means both a synchronous throw and a faulted task are
        /// caught.
        /// </summary>
        protected async Task<T> ExecuteWithProblemDetailsAsync<T>(Func<Task<T>> func)
        {
            try
            {
                return await func();
            }
            catch (ValidationException ex)
            {
                // Validation failures become status "error" with one message per line: errors "A"
                // and "B" give "A\nB". An exception thrown inside this catch bypasses the general
                // catch below.
                throw new M500ResponseException(500, new ProblemDetails
                {
                    Status = "error",
                    Detail = ex.Errors.Select(x => x.Message).Aggregate((a, b) => a + "\n" + b)
                });
            }
            catch (Exception ex)
            {
                // Every other exception, including an M500ResponseException thrown by func itself,
                // is rewrapped with status "failure" and its own message.
                throw new M500ResponseException(500, new ProblemDetails
                {
                    Status = "failure",
                    Detail = ex.Message
                });
            }
        }

        protected ObjectResult BuildObjectResult<T>(T data, HttpStatusCode statusCode)
        {
            return new ObjectResult(ResponseWithData<T>.Success(data))
            {
                StatusCode = (int)statusCode
            };
        }

        protected ObjectResult BuildObjectResult<T>(T data)
        {
            return BuildObjectResult(data, HttpStatusCode.OK);
        }

        protected ObjectResult BuildObjectResult(HttpStatusCode statusCode)
        {
            return new ObjectResult(BaseResponse.Success())
            {
                StatusCode = (int)statusCode
            };
        }

        protected ObjectResult BuildErrorObjectResult(string message, HttpStatusCode statusCode)
        {
            return new ObjectResult(BaseResponse.Error(message, (int)statusCode))
            {
                // The code in the body and the code on the response come from one argument, so
                // they match.
                StatusCode = (int)statusCode
            };
        }

        protected ObjectResult BuildErrorObjectResult(HttpStatusCode statusCode)
        {
            return new ObjectResult(BaseResponse.Error())
            {
                StatusCode = (int)statusCode
            };
        }
    }
}
