/*
 * Implements IDeviceAssignmentHandler and leaves HandleAsync to each device-specific handler.
 */
using Minotor.Boundary.WG;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed
{
public abstract class DeviceAssignmentHandlerBase : IDeviceAssignmentHandler
{
    public abstract Task HandleAsync(DeviceSession deviceSession);
}
}
