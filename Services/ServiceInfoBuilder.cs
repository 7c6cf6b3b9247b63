/*
 * Produces a ServiceInfo carrying an instance id. Build uses Guid.Empty unless GenerateInstanceId
 * ran first, and repeated Build calls reuse the same id.
 */
using System;
using Minotor.Boundary.Runtime;

namespace Minotor.Boundary.Services;

public class ServiceInfoBuilder : IServiceInfoBuilder
{
    private Guid _instanceId;

    public ServiceInfo Build()
    {
        return new ServiceInfo
        {
            InstanceId = _instanceId
        };
    }

    public ServiceInfoBuilder GenerateInstanceId()
    {
        _instanceId = Guid.NewGuid();
        return this;
    }
}
