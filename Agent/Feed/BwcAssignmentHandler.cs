/*
 * For a body-worn camera session, reads the device's assigned operator from the repository and
 * converts it to an officer. It then sends a check-out command with the agency id and device
 * configuration over the device's WebSocket. A missing device or operator throws
 * DataIntegrityException, which the agent command loop turns into a failure response.
 */
using Minotor.Boundary.Agent.Mutators;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using System.Threading;
using System.Threading.Tasks;

namespace Minotor.Boundary.Agent.Feed
{
public class BwcAssignmentHandler : DeviceAssignmentHandlerBase
{
    private readonly IDeviceRepository _deviceRepository;
    private readonly ISettingsProvider _settingsProvider;
    private readonly IOfficerMutator _officerMutator;
    private readonly IDeviceLogger<BwcAssignmentHandler> _logger;

    public BwcAssignmentHandler(
        IDeviceRepository deviceRepository,
        ISettingsProvider settingsProvider,
        IOfficerMutator officerMutator,
        IDeviceLogger<BwcAssignmentHandler> logger)
    {
        _deviceRepository = deviceRepository;
        _settingsProvider = settingsProvider;
        _officerMutator = officerMutator;
        _logger = logger;
    }

    public override async Task HandleAsync(DeviceSession deviceSession)
    {
        _logger.LogDebug($"Handling assignment of {deviceSession.Device.DeviceType} device...");

        // The operator comes from the stored device record, found by the session's Did, not from
        // the session's in-memory Device.
        var assignedOperator = await GetAssignedOperatorAsync(deviceSession.Did);

        if (assignedOperator == null)
        {
            // This also covers a Did with no stored device, since the lookup then yields null.
            throw new DataIntegrityException("Device " + deviceSession.Device.SerialNumber + " has no assigned operator");
        }

        var agencyId = await _settingsProvider.GetAgencyIdAsync();

        var officer = _officerMutator.Convert(assignedOperator);

        var checkoutCommand = new CheckOutDeviceCommand(agencyId,
            deviceSession.DeviceRegistration.DeviceId,
            officer,
            deviceSession.Device.DeviceConfigurationId);

        // With CancellationToken.None the send cannot be cancelled from here; a failed send throws
        // to the caller.
        await deviceSession.WebSocketSession.SendMessageAsync(checkoutCommand, CancellationToken.None);
    }

    private async Task<Data.Models.UserOrGroupRecord> GetAssignedOperatorAsync(string did)
    {
        var device = await _deviceRepository.GetDeviceAsync(did);
        
        return device?.AssignedOperator;
    }

}
}
