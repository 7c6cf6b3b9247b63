/*
 * Routes firmware requests to two sources: details and the default firmware for a device type come
 * from the firmware provider, while firmware data comes from the agent client. Each method logs at
 * information level and hands back the underlying task without awaiting it.
 */
using Minotor.Boundary.Agent;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services.Logging;

namespace Minotor.Boundary.Services.WG;

public class FirmwareService : IFirmwareService
{
    private readonly IAgentClient _agentClient;
    private readonly IFirmwareProvider _firmwareProvider;
    private readonly IDeviceLogger<FirmwareService> _logger;

    public FirmwareService(IAgentClient agentClient, IFirmwareProvider firmwareProvider, IDeviceLogger<FirmwareService> logger)
    {
        _agentClient = agentClient;
        _firmwareProvider = firmwareProvider;
        _logger = logger;
    }

    public Task<FirmwareDetails> GetFirmwareDetailsAsync(Guid firmwareId)
    {
        _logger.LogInformation($"Retrieving details of firmware identified by `{firmwareId}` ...");

        // Returned unawaited, so this method logs nothing when the lookup completes or fails.
        return _firmwareProvider.GetFirmwareAsync(firmwareId);
    }

    public Task<FirmwareDetails> GetLatestLteFirmwareDetailsAsync(string deviceType)
    {
        _logger.LogInformation($"Retrieving latest LTE firmware for device type `{deviceType}` ...");

        // The provider's default-firmware lookup for the device type gives the result; this method
        // applies no further filtering.
        return _firmwareProvider.GetDefaultFirmwareAsync(deviceType);
    }

    /// <summary>
    /// The long is the size reported by the agent.
    /// </summary>
    public Task<(Task<Stream> stream, long size)> LoadFirmwareAsync(Guid firmwareId, string deviceDid)
    {
        _logger.LogInformation($"Loading data of firmware identified by `{firmwareId}` ...");

        // Firmware is requested from the agent by id string on behalf of the device's Did.
        return _agentClient.GetFirmwareAsync(firmwareId.ToString(), deviceDid);
    }
}
