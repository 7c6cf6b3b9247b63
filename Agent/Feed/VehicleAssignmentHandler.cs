/*
 * Handles vehicle device assignment by writing a debug log line and changing no session state.
 */
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.WG;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed;

public class VehicleAssignmentHandler : DeviceAssignmentHandlerBase
{
    private readonly IDeviceLogger<VehicleAssignmentHandler> _logger;

    public VehicleAssignmentHandler(IDeviceLogger<VehicleAssignmentHandler> logger)
    {
        _logger = logger;
    }
 
    /// <summary>
    /// Completes synchronously with an already finished task and never reads deviceSession.
    /// </summary>
    public override Task HandleAsync(DeviceSession deviceSession)
    {
        _logger.LogDebug("Handling assignment of vehicle device...");

        return Task.CompletedTask;
    }
}
