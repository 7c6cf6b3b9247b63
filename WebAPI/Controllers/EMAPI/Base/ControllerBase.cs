/*
 * Base for authorized API controllers: exposes values derived from the request, which are re-read
 * on every access. Also provides helpers that wrap results in the shared success or error envelope
 * with a matching HTTP status.
 */
using System;
using System.Linq;
using System.Security.Claims;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WebAPI.Filters;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI.Base;

[Authorize]
public abstract class ControllerBase : Microsoft.AspNetCore.Mvc.ControllerBase
{
    protected readonly IJsonSerializer JsonSerializer;

    /// <summary>
    /// Null when the user has no serial-number claim; when there are several, the first matching
    /// claim wins.
    /// </summary>
    protected string SerialNumber => User.Claims.FirstOrDefault(x => x.Type == ClaimTypes.SerialNumber)?.Value;

    /// <summary>
    /// Parsed from the agency header on each access; a missing or non-GUID value makes Guid.Parse
    /// throw, so reading this property fails the request.
    /// </summary>
    protected Guid AgencyId => Guid.Parse(Request.Headers[WGAgencyAuthorizationFilter.HeaderNameAgencyId]);

    protected string ApiVersion => Request.Query["api-version"];

    protected ControllerBase(IJsonSerializer jsonSerializer)
    {
        JsonSerializer = jsonSerializer;
    }

    protected ObjectResult BuildObjectResult<T>(T data, System.Net.HttpStatusCode statusCode)
    {
        return new ObjectResult(Models.EMAPI.ResponseWithData<T>.Success(data))
        {
            StatusCode = (int)statusCode
        };
    }

    protected ObjectResult BuildObjectResult<T>(T data)
    {
        return BuildObjectResult(data, System.Net.HttpStatusCode.OK);
    }

    protected ObjectResult BuildObjectResult(System.Net.HttpStatusCode statusCode)
    {
        return new ObjectResult(Models.EMAPI.BaseResponse.Success())
        {
            StatusCode = (int)statusCode
        };
    }

    /// <summary>
    /// Unlike the overload below, this one also copies the numeric status into the error body, so
    /// for example 400 appears both as the HTTP code and inside the envelope.
    /// </summary>
    protected ObjectResult BuildErrorObjectResult(string message, System.Net.HttpStatusCode statusCode)
    {
        return new ObjectResult(Models.EMAPI.BaseResponse.Error(message, (int)statusCode))
        {
            StatusCode = (int)statusCode
        };
    }
    
    protected ObjectResult BuildErrorObjectResult(System.Net.HttpStatusCode statusCode)
    {
        return new ObjectResult(Models.EMAPI.BaseResponse.Error())
        {
            StatusCode = (int)statusCode
        };
    }
}
