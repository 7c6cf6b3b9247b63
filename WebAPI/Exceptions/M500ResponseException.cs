/*
 * Exception that carries an HTTP status code together with a ready-made body, either a
 * BaseResponse or an M500 ProblemDetails. M500ExceptionFilter returns that body unchanged with
 * that status. The string overloads wrap the message in a one-error BaseResponse.
 */
using System.Net;
using Minotor.Boundary.WebAPI.Models.M500;

namespace Minotor.Boundary.WebAPI.Exceptions
{
    public class M500ResponseException : HttpResponseException
    {
        public M500ResponseException(int statusCode, BaseResponse value) : base(statusCode, value)
        {
        }

        public M500ResponseException(HttpStatusCode httpStatusCode, BaseResponse value) : base(httpStatusCode, value)
        {
        }

        public M500ResponseException(int statusCode, ProblemDetails value) : base(statusCode, value)
        {
        }

        public M500ResponseException(HttpStatusCode httpStatusCode, ProblemDetails value) : base(httpStatusCode, value)
        {
        }

        /// <summary>
        /// For example, (404, "not found") produces HTTP 404 with Status Error and Errors[0] = {
        /// Status 404, Message "not found" }, because the same code goes into the error entry.
        /// </summary>
        public M500ResponseException(int statusCode, string errorMessage) : this(statusCode,
            BaseResponse.Error(errorMessage, statusCode))
        {
        }

        /// <summary>
        /// The enum is cast to int, so HttpStatusCode.BadRequest stores 400 in the error entry.
        /// </summary>
        public M500ResponseException(HttpStatusCode httpStatusCode, string errorMessage) : this(httpStatusCode,
            BaseResponse.Error(errorMessage, (int)httpStatusCode))
        {
        }
    }
}
