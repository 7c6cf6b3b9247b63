/*
 * Hosts the paths the exception handler re-executes to build error responses, plus two endpoints
 * that throw on purpose. Its actions are hidden from the API explorer.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Diagnostics;

using Microsoft.Extensions.Hosting;

namespace Minotor.Boundary.WebAPI.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class ErrorsController : ControllerBase
    {
        [HttpGet("Throw")]
        public IActionResult Throw()
        {
            throw new Exception("Sample exception.");
        }

        [HttpGet("ThrowHttpResponseException")]
        public IActionResult ThrowHttpResponseException()
        {
            throw new HttpResponseException(500, "Sample HttpResponseException.");
        }

        [Route("/error-development")]
        public IActionResult HandleErrorDevelopment([FromServices] IHostEnvironment hostEnvironment)
        {
            // Outside development this returns 404, so stack traces are only shown in development.
            if (!hostEnvironment.IsDevelopment())
            {
                return NotFound();
            }

            // The feature is present only when the exception handler re-executed the request; the
            // ! asserts that.
            var exceptionHandlerFeature =
                HttpContext.Features.Get<IExceptionHandlerFeature>()!;

            return Problem(
                detail: exceptionHandlerFeature.Error.StackTrace,
                title: exceptionHandlerFeature.Error.Message);
        }

        [Route("/error")]
        public IActionResult HandleError() =>
            Problem();
    }
}
