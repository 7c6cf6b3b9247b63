using System;
using System.Runtime.Serialization;

namespace Minotor.Boundary
{
    /// <summary>
    /// Base of the application's own errors; ErrorKey and ErrorArgs travel to the error responses.
    /// </summary>
    public class ApplicationException : Exception
    {
        public ApplicationException()
        {
        }

        public ApplicationException(string message) : base(message)
        {
        }

        public ApplicationException(string message, Exception innerException) : base(message, innerException)
        {
        }

#pragma warning disable SYSLIB0051
        protected ApplicationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
#pragma warning restore SYSLIB0051

        public string ErrorKey { get; set; }

        public string[] ErrorArgs { get; set; }
    }
}
