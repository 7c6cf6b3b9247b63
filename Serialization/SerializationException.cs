/*
 * The serialization layer's own exception; NewtonsoftJsonSerializer throws it with the parser's
 * exception as inner.
 */
using System;

namespace Minotor.Boundary.Serialization
{
    public class SerializationException : ApplicationException
    {
        public SerializationException(string message) : base(message)
        {
        }

        public SerializationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
