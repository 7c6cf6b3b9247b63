/*
 * Holds a random identifier created per service instance.
 */
using System;

namespace Minotor.Boundary.Runtime
{
    public class ServiceInfo
    {
        public ServiceInfo()
        {
            InstanceId = Guid.NewGuid();
        }

        /// <summary>
        /// Initializers can override the generated value.
        /// </summary>
        public Guid InstanceId {get;init;}
    }
}
