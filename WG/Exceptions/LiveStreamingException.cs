/*
 * Exception type for live streaming; the second constructor keeps the underlying cause as the
 * inner exception.
 */
using System;

namespace Minotor.Boundary.WG.Exceptions
{
    public class LiveStreamingException : ApplicationException
    {
        public LiveStreamingException(string message) : base(message)
        {
        }

        public LiveStreamingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
