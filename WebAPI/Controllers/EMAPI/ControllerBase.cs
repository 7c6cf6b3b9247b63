/*
 * Gives derived controllers the caller's serial number from its claims, the tenant id from the
 * agency header and the api-version query value. It also builds ObjectResults that wrap a payload
 * in the ResponseWithData or BaseResponse envelope under a chosen HTTP status. The class-level
 * [Authorize] covers every action of a derived controller.
 */
using Minotor.Boundary.Serialization;
using Minotor.Boundary.WebAPI.Filters;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using System.Net;
using System.Security.Claims;

namespace Minotor.Boundary.WebAPI.Controllers.EMAPI
{
    [Authorize]
    public abstract class ControllerBase : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        protected readonly IJsonSerializer JsonSerializer;

        /// <summary>
        /// Null when no claim has the serial-number type; if several do, the first one wins.
        /// </summary>
        protected string SerialNumber => 
            User.Claims
                .FirstOrDefault(x => x.Type == ClaimTypes.SerialNumber)?
                .Value;

        /// <summary>
        /// The null-forgiving operator only quiets the compiler: Guid.Parse still throws when the
        /// header is missing or is not a GUID.
        /// </summary>
        protected Guid AgencyId => 
            Guid.Parse(Request.Headers[WGAgencyAuthorizationFilter.HeaderNameAgencyId]!);

        /// <summary>
        /// Null when the query string has no api-version parameter.
        /// </summary>
        protected string? ApiVersion => 
            Request.Query["api-version"];

        protected ControllerBase(IJsonSerializer jsonSerializer)
        {
            JsonSerializer = jsonSerializer;
        }
        
        protected ObjectResult BuildObjectResult<T>(T data, HttpStatusCode statusCode) =>
            new(ResponseWithData<T>.Success(data)) { StatusCode = (int)statusCode };

        protected ObjectResult BuildObjectResult<T>(T data) =>
            BuildObjectResult(data, HttpStatusCode.OK);

        protected ObjectResult BuildObjectResult(HttpStatusCode statusCode) =>
            new(BaseResponse.Success()) { StatusCode = (int)statusCode };

        /// <summary>
        /// The same code is written into the error body and onto the response, so a client reading
        /// either sees one status.
        /// </summary>
        protected ObjectResult BuildErrorObjectResult(string message, HttpStatusCode statusCode) =>
            new(BaseResponse.Error(message, (int)statusCode)) { StatusCode = (int)statusCode };

        protected ObjectResult BuildErrorObjectResult(HttpStatusCode statusCode) =>
            new(BaseResponse.Error()) { StatusCode = (int)statusCode };
    }
}
