/*
 * Exception type with no data of its own. Each public constructor only passes its arguments to
 * ApplicationException.
 */
using System;
using System.Runtime.Serialization;
using Minotor.Boundary;

namespace Minotor.Boundary.Services.WG.Exceptions
{
    [Serializable]
    public class ConfigurationDownloadNotAllowedException : ApplicationException
    {
        public ConfigurationDownloadNotAllowedException()
            : base()
        {
        }


        public ConfigurationDownloadNotAllowedException(string message)
            : base(message)
        {
        }


        public ConfigurationDownloadNotAllowedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }


        /// <summary>
        /// A [Serializable] exception needs this protected constructor so that an instance can be
        /// rebuilt from SerializationInfo.
        /// </summary>
        protected ConfigurationDownloadNotAllowedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
