/*
 * Contract for an asynchronous handler that acts on a DeviceSession.
 */
using Minotor.Boundary.WG;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed;

public interface IDeviceAssignmentHandler
{
    Task HandleAsync(DeviceSession deviceSession);
}
