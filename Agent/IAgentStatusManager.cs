/*
 * Contract for reporting device state. Initialise takes the worker configuration from an accept
 * message and a cancellation token. The Update methods report connection, presence, location,
 * cameras and upload status for one DeviceRegistration.
 */
using Minotor.Boundary.Clients.Messages;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using System.Collections.Generic;
using System.Threading;

namespace Minotor.Boundary.Agent;

public interface IAgentStatusManager
{
    void Initialise(AcceptMessage.WorkerConfig config, CancellationToken cancellationToken);

    /// <summary>
    /// Only deviceRegistration and connected are required; docked defaults to false and the
    /// remaining parameters to null.
    /// </summary>
    void UpdateConnectedState(DeviceRegistration deviceRegistration, bool connected, bool docked = false, IList<SessionCapability> sessionCapabilities = null, DeviceLocation location = null, RoamingProfiles roamingProfiles = null);

    void UpdateDevicePresence(DeviceRegistration deviceRegistration, DevicePresence devicePresence, bool geoLocationPolicy, DeviceGeoLocation? geoLocation = null, DeviceStatistics deviceStatistics = null);

    void UpdateGeoLocation(DeviceRegistration deviceRegistration, DeviceGeoLocation geoLocation, DeviceStatistics deviceStatistics = null);

    void UpdateCameras(DeviceRegistration deviceRegistration, IList<DeviceCamera> cameras, IList<DeviceMicrophone> microphones, DeviceStatistics deviceStatistics = null);

    /// <summary>
    /// Takes the same response type that the command processors pass to their onResponse callbacks.
    /// </summary>
    void CommandComplete(Contracts.ExternalAgentCommandResponseModel response);

    void UpdateDeviceStatus(DeviceRegistration deviceRegistration, PushUploadStatusModel pushUploads,  bool fullyCharged, int batteryLevel);
}
