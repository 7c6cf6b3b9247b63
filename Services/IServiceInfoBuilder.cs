/*
 * Builds a ServiceInfo from the Runtime namespace, taking no arguments.
 */
using Minotor.Boundary.Runtime;

namespace Minotor.Boundary.Services;

public interface IServiceInfoBuilder
{
    ServiceInfo Build();
}
