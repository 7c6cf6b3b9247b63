using System;
using System.Net;

namespace Minotor.Boundary
{
    /// <summary>
    /// An HTTP status with the body that goes with it.
    /// </summary>
    public class HttpResponseException : Exception
    {
        public HttpResponseException(int statusCode, object value = null) : base(value?.ToString())
        {
            StatusCode = statusCode;
            Value = value;
        }

        public HttpResponseException(HttpStatusCode statusCode, object value = null) : this((int)statusCode, value)
        {
        }

        public int StatusCode { get; }

        public object Value { get; }
    }
}
