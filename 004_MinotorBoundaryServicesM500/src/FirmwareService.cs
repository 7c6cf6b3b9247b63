using Minotor.Boundary.Agent;
using Minotor.Boundary.Domain.M500;
using Minotor.Boundary.Services.Logging;

namespace Minotor.Boundary.Services.M500;

public class FirmwareService : IFirmwareService
{
    private readonly IAgentClient _agentClient;
    private readonly IDeviceLogger<FirmwareService> _logger;

    public FirmwareService(IAgentClient agentClient, IDeviceLogger<FirmwareService> logger)
    {
        _agentClient = agentClient;
        _logger = logger;
    }

    /// <summary>
    /// The returned stream task is nullable; the long is taken to be the size reported by the
    /// agent.
    /// </summary>
    public Task<(Task<Stream>?, long)> LoadFirmwareAsync(Guid firmwareId)
    {
        _logger.LogInformation($"Loading data of firmware identified by `{firmwareId}` ...");

        // Firmware is requested from the agent by id string together with the "file" argument.
        return _agentClient.GetFirmwareAsync(firmwareId.ToString(), "file");
    }
}
