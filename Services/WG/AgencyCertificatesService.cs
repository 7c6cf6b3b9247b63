/*
 * Returns the agent's ECMS public key only while the device settings have USB transfer enabled.
 * The settings are read again on every call, so turning the option on or off applies to the next
 * request.
 */
using Minotor.Boundary.Agent;
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.DeviceConfig;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace Minotor.Boundary.Services.WG;

public class AgencyCertificatesService : IAgencyCertificatesService
{
    private readonly IAgentClient _agentClient;
    private readonly ISettingsProvider _settingsProvider;
    private readonly ILogger<AgencyCertificatesService> _logger;
    
    public AgencyCertificatesService(IAgentClient agentClient, ISettingsProvider settingsProvider, ILogger<AgencyCertificatesService> logger)
    {
        _agentClient = agentClient;
        _settingsProvider = settingsProvider;
        _logger = logger;
    }

    public async Task<EcmsPublicKeyModel> GetPublicKeyAsync()
    {
        var settings = await _settingsProvider.GetSettingsAsync();
        // With USB transfer off, the caller gets null rather than an exception, and the agent
        // client is not contacted.
        if (!settings.UsbTransferEnabled)
        {
            _logger.LogTrace("Request for public keys ignored because USB transfer is not enabled");
            return null;
        }

        return await _agentClient.GetEcmsPublicKeyAsync();
    }
}
