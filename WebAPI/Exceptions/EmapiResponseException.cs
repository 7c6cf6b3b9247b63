using Minotor.Boundary.WebAPI.Models.EMAPI;

namespace Minotor.Boundary.WebAPI.Exceptions
{
    /// <summary>
    /// Represents an alias for an HttpResponseException that embeds an EMAPI response model.
    /// </summary>
    public class EmapiResponseException : HttpResponseException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="statusCode">the HTTP status code</param>
        /// <param name="value">the EMAPI model response</param>
        public EmapiResponseException(int statusCode, BaseResponse value) : base(statusCode, value)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="httpStatusCode">the HTTP status code</param>
        /// <param name="value">the EMAPI model response</param>
        public EmapiResponseException(System.Net.HttpStatusCode httpStatusCode, BaseResponse value)
            : base(httpStatusCode, value)
        {
        }
        
        /// <summary>
        /// Constructor taking a ProblemDetails object (for EMAPI v2.0)
        /// </summary>
        public EmapiResponseException(int statusCode, ProblemDetails value) : base(statusCode, value)
        { }

        /// <summary>
        /// Constructor taking a ProblemDetails object (for EMAPI v2.0)
        /// </summary>
        public EmapiResponseException(System.Net.HttpStatusCode httpStatusCode, ProblemDetails value)
            : base(httpStatusCode, value)
        { }

        /// <summary>
        /// Constructor building the EMAPI object from the errorMessage, for EMAPI v1 clients
        /// </summary>
        public EmapiResponseException(int statusCode, string errorMessage) : this(statusCode,
            BaseResponse.Error(errorMessage, statusCode))
        { }

        /// <summary>
        /// Constructor building the EMAPI object from the errorMessage, for EMAPI v1 clients
        /// </summary>
        public EmapiResponseException(System.Net.HttpStatusCode httpStatusCode, string errorMessage) :
            this(httpStatusCode, BaseResponse.Error(errorMessage, (int)httpStatusCode))
        { }
    }
}
