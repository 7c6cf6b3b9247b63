/*
 * Buffers device status changes and command responses, sends them to an agent client as numbered
 * status posts, and runs a login, register and feed-poll loop that starts over after a failed
 * post. Each public update method changes one pending model per serial number under _sendMutex
 * through HandleUpdate, then TrySendStatusBackground starts a background sender if the agent is
 * registered and no sender is running. The sender drains the pending state in a loop until nothing
 * is left. _deviceStates keeps the last known values, and its Update result decides whether camera
 * and device-status calls queue anything. When a post fails, ResetAgent clears the registration
 * and sequence number and cancels the poll token, so the Initialise loop registers again, and
 * RegisterAsync then sends whatever built up in the meantime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Minotor.Boundary.Agent.Contracts;
using Minotor.Boundary.Agent.Feed;
using Minotor.Boundary.Agent.Models;
using Minotor.Boundary.Clients.Messages;
using Minotor.Boundary.Configuration;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WG;
using Minotor.Boundary.Services;

namespace Minotor.Boundary.Agent
{
    /// <summary>
    /// Background worker which provides functionality for driving the Grid Agent
    /// interface. This allows external agents to request status and issue commands
    /// to the boundary service.
    /// </summary>
    public class AgentStatusManager : IAgentStatusManager
    {
        private readonly ILogger<AgentStatusManager> _logger;

        /// <summary>
        /// Read from the static AgentClient.AgentId rather than from the injected client, and
        /// stamped on every status model this class builds.
        /// </summary>
        private readonly string _agentId;

        private readonly IAgentClient _agentClient;

        private readonly AgentFeedProcessorFactory _feedProcessorFactory;

        private readonly IDeviceSessionRegistry _deviceSessionRegistry;

        private readonly Mutators.IDeviceStatusMutator _deviceStatusMutator;

        private readonly IApplicationErrorHandler _errorHandler;

        private readonly IDeviceRoamingModeQualifier _deviceRoamingModeQualifier;

        /// <summary>
        /// Read once from configuration at construction; it picks the loopback or the core grid URI
        /// at login.
        /// </summary>
        private readonly bool _localToVideoManager;

        /// <summary>
        /// Last known per-device values keyed by serial number, guarded by locking on the
        /// dictionary itself rather than _sendMutex. A disconnect removes the entry, so the
        /// device's next camera or status update counts as new and is always queued.
        /// </summary>
        private readonly Dictionary<string, AgentDeviceState> _deviceStates = new Dictionary<string, AgentDeviceState>();
        /// <summary>
        /// Guards the two pending collections and the _sending flag; callers that already hold it
        /// may take it again, because Monitor locks are re-entrant.
        /// </summary>
        private readonly object _sendMutex = new object();
        /// <summary>
        /// One pending model per serial number. Repeated updates before a send change the same
        /// model, so one post carries the combined latest fields for each device.
        /// </summary>
        private readonly Dictionary<string, ExternalAgentDeviceModel> _pendingStatusUpdates = new Dictionary<string, ExternalAgentDeviceModel>();
        /// <summary>
        /// Responses are sent in the order they were added, and all of them go in the next post.
        /// </summary>
        private readonly List<ExternalAgentCommandResponseModel> _pendingCommandResponses = new List<ExternalAgentCommandResponseModel>();

        /// <summary>
        /// Set while a SendStatusAsync loop runs; TrySendStatusBackground checks it so that update
        /// calls do not start a second loop.
        /// </summary>
        private bool _sending;
        /// <summary>
        /// Null after a reset, so the first post afterwards carries sequence 1 with no previous
        /// number.
        /// </summary>
        private int? _lastSequenceNumber;

        /// <summary>
        /// While false, TrySendStatusBackground holds updates instead of sending them.
        /// </summary>
        private bool _registered;
        /// <summary>
        /// Replaced on each pass through CreateAndPollFeedAsync; ResetAgent cancels whichever
        /// source is current.
        /// </summary>
        private CancellationTokenSource _feedPollingCancel;

        public AgentStatusManager(
            Configuration.ConfigurationBuilder configurationBuilder,
            ILogger<AgentStatusManager> logger,
            IAgentClient agentClient,
            AgentFeedProcessorFactory feedProcessorFactory,
            IDeviceRoamingModeQualifier deviceRoamingModeQualifier,
            IDeviceSessionRegistry deviceSessionRegistry,
            Mutators.IDeviceStatusMutator deviceStatusMutator,
            IApplicationErrorHandler errorHandler)
        {
            _logger = logger;
            _agentId = AgentClient.AgentId;
            _agentClient = agentClient;
            _feedProcessorFactory = feedProcessorFactory;
            _deviceSessionRegistry = deviceSessionRegistry;
            _deviceRoamingModeQualifier = deviceRoamingModeQualifier;
            _deviceStatusMutator = deviceStatusMutator;
            _errorHandler = errorHandler;
            _localToVideoManager = configurationBuilder.Build().Core.LocalToVideoManager;
        }



        /// <summary>
        /// async void: the caller gets control back at the first await and cannot observe failures,
        /// which is why every exception is caught here and passed to the error handler.
        /// </summary>
        public async void Initialise(AcceptMessage.WorkerConfig config, CancellationToken cancellationToken)
        {
            // Without a config, or a config without an auth header, nothing is started, and no
            // status is ever sent because _registered stays false.
            if (config == null)
            {
                _logger.LogError("Missing Config object from grid accept message");
                return;
            }

            if (config.AuthHeader == null)
            {
                _logger.LogError("Missing AuthHeader from grid accept message Config object");
                return;
            }

            try
            {
                var gridWebUri = _localToVideoManager
                    ? config.LoopbackGridWebUri
                    : config.CoreGridWebUri;

                _logger.LogInformation($"AgentStatusManager is trying to login at: {gridWebUri}");

                // Login happens once; later iterations only register again and reuse this login.
                await _agentClient.LoginAsync(gridWebUri, config.AuthHeader);
                _logger.LogDebug("AgentStatusManager agent logged in");

                while (!cancellationToken.IsCancellationRequested)
                {
                    // On each iteration, we re-register from scratch (worth noting that the agent client still maintains
                    // its polling state - we just restart it with (re-registered) agent ID)
                    ResetAgent();

                    // Because ResetAgent has just cleared _registered, this always calls the
                    // client, and then pushes any updates queued while unregistered.
                    await RegisterAsync();
                    _logger.LogInformation("AgentStatusManager agent registered");

                    // Returns when polling ends, whether through ResetAgent cancelling the linked
                    // token or the poll finishing on its own; the loop then checks the outer
                    // token.
                    await CreateAndPollFeedAsync(cancellationToken);
                    _logger.LogInformation("AgentStatusManager stopped polling -> restarting...");
                }
            }
            catch (Exception e)
            {
                // Any exception from login, registration, feed creation or subscription ends the
                // loop for good, because nothing here restarts it.
                await _errorHandler.HandleAsync(ErrorType.AgentError, e);
            }
        }

        /// <summary>
        /// Does nothing once registered, so calling it again is harmless until ResetAgent clears
        /// the flag.
        /// </summary>
        public async Task RegisterAsync()
        {
            if (_registered)
            {
                return;
            }

            await _agentClient.RegisterAsync();
            // Set only after the client call succeeds; if that call throws, the flag stays false
            // and the exception reaches Initialise.
            _registered = true;

            // Once (re)registered, we should always try to send all current state:
            lock (_sendMutex)
            {
                if (HasUpdates())
                {
                    // Starts a sender without checking _sending, so state queued while
                    // unregistered goes out right after registration.
                    SendStatusBackground();
                }
            }
        }

        private async Task CreateAndPollFeedAsync(CancellationToken cancellationToken)
        {
            await _agentClient.CreateFeedAsync();
            _logger.LogDebug("AgentStatusManager agent feed created");

            await _agentClient.SubscribeAsync();
            _logger.LogDebug("AgentStatusManager agent subscribed");

            // Linked to the caller's token, so stopping the program ends the poll too.
            var feedPollingCancel = _feedPollingCancel = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            try
            {
                // The callback hands the processor's result back to the poller. Any error in one
                // feed is logged and turned into a null result, so it does not leave the callback.
                await _agentClient.PollFeedAsync(1, async rawFeed =>
                {
                    _logger.LogDebug("Received feed: " + rawFeed);

                    try
                    {
                        // A new processor is created for every feed received.
                        var processor = _feedProcessorFactory.CreateDefault();
                        return await processor.ProcessAsync(rawFeed);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, $"Error occurred while trying to process Agent feed: {e.Message}");
                        return null;
                    }
                }, feedPollingCancel.Token);
            }
            catch (OperationCanceledException) when (feedPollingCancel.IsCancellationRequested)
            {
                // The feed was torn down (ResetAgent), so polling stops and the caller registers again;
                // when the program is stopping, the caller ends instead.
                _logger.LogInformation("Polling feed cancelled");
            }
        }

        /// <summary>
        /// Cancels the previous poll, if any, and clears the sequence and registration so the next
        /// post starts again at 1. On the first call from Initialise there is no source yet, so
        /// only the fields are reset.
        /// </summary>
        private void ResetAgent()
        {
            _feedPollingCancel?.Cancel();
            _lastSequenceNumber = null;
            _registered = false;
        }

        public void UpdateConnectedState(DeviceRegistration deviceRegistration,
            bool connected, bool docked = false, IList<SessionCapability> sessionCapabilities = null,
            DeviceLocation location = null,
            RoamingProfiles roamingProfiles = null)
        {
            _logger.LogDebug($"UpdateConnectedStateAsync device = {deviceRegistration.SerialNumber} connected = {connected} docked = {docked}");
            // The connect branch fills in identity, location, capabilities and roaming. The
            // disconnect branch clears those fields but keeps the model queued so that the
            // DISCONNECTED status is sent.
            HandleUpdate(deviceRegistration, status =>
            {
                if (connected)
                {
                    // Identity fields are written again on every connect, not only the first time.
                    UpdateStatusForNewDevice(status, deviceRegistration);

                    status.Status = ExternalAgentDeviceStatus.CONNECTED;
                    // The location is replaced on each connect, which drops any LTE signal or dock
                    // detail held in the pending model.
                    status.Location = new ExternalAgentDeviceLocationModel()
                    {
                        Docked = docked
                    };
                    // Null capabilities give a null array, not an empty one.
                    status.DeviceCapabilities = sessionCapabilities?.Select(x => _deviceStatusMutator.Convert(x)).ToArray();
                    var roamingMode = _deviceRoamingModeQualifier.Qualify(deviceRegistration);
                    status.RoamingInfo = _deviceStatusMutator.Convert((roamingMode, roamingProfiles));

                    // Dock detail is added only when the device is docked and a location type is
                    // given; otherwise the location holds just the Docked flag.
                    if (!docked || location?.Type == null)
                    {
                        return;
                    }

                    switch (location.ParsedType)
                    {
                        case DeviceLocationType.TransferStation:
                            status.Location.TransferStation = new TransferStationLocationModel()
                            {
                                Room = location.Room,
                                Slot = location.Slot,
                                Station = location.Station
                            };
                            break;

                        case DeviceLocationType.UsbBase:
                            status.Location.UsbBase = new UsbBaseLocationModel()
                            {
                                Identifier = location.Station
                            };
                            break;

                        case DeviceLocationType.Unknown:
                            _logger.LogWarning($"Unknown device location type {location.Type}");
                            break;

                        default:
                            // This throws inside HandleUpdate's lock, after the model has already
                            // been set to CONNECTED. The exception reaches the caller before
                            // TrySendStatusBackground runs, and the changed model stays pending
                            // for the next send.
                            throw new ArgumentOutOfRangeException(nameof(location.Type), "Unsupported location type");
                    }
                }
                else
                {
                    status.Status = ExternalAgentDeviceStatus.DISCONNECTED;
                    status.Location = null;
                    status.DeviceCapabilities = null;
                    status.RoamingInfo = null;

                    lock (_deviceStates)
                    {
                        // Removing the cached state means that after a reconnect the first
                        // UpdateCameras or UpdateDeviceStatus always queues its data.
                        _deviceStates.Remove(deviceRegistration.Device.SerialNumber);
                    }
                }
            });
        }

        private void UpdateStatusForNewDevice(ExternalAgentDeviceModel status, DeviceRegistration deviceRegistration)
        {
            var device = deviceRegistration.Device;
            (status.Type, var hardwareRevision) = _deviceStatusMutator.Convert(device.DeviceType);

            // Falls back to the serial number when the device has no friendly name.
            status.ShortId = device.FriendlyName ?? device.SerialNumber;
            status.Hardware = new PssHardwareModel()
            {
                Serial = device.SerialNumber,
                HardwareRevision = hardwareRevision
            };
            status.Firmware = new PssFirmwareModel()
            {
                SvnUrlTail = device.FirmwareVersion
            };
            status.Metadata = new ExternalAgentDeviceMetadataModel()
            {
                Operator = deviceRegistration.AssignedOperatorName == null ? null : new DeviceOperatorMetadata(deviceRegistration.AssignedOperatorName, null),
                Reassign = true
            };
        }

        public void UpdateDevicePresence(
            DeviceRegistration deviceRegistration,
            DevicePresence devicePresence,
            bool geoLocationPolicy,
            DeviceGeoLocation? geoLocation = null,
            DeviceStatistics deviceStatistics = null)
        {
            _logger.LogDebug("UpdateDevicePresenceAsync device = " + deviceRegistration.SerialNumber);

            // With neither a geolocation nor statistics there is nothing to report, so no pending
            // model is created.
            if (geoLocation == null && deviceStatistics == null)
            {
                return;
            }

            HandleUpdate(deviceRegistration, status =>
            {
                // Assumes geolocation is not used as a proxy for seen/heartbeat:
                if (geoLocation != null)
                {
                    status.GeoLocation = _deviceStatusMutator.Convert(geoLocation.Value);
                }

                // Null statistics pass null values through, and UpdateDeviceStatistics then leaves
                // the battery and LTE fields alone.
                UpdateDeviceStatistics(status, deviceRegistration.SerialNumber, deviceStatistics?.BatteryLevel, deviceStatistics?.CellularSignalStrength);
            });
        }

        public void UpdateGeoLocation(DeviceRegistration deviceRegistration, DeviceGeoLocation geoLocation, DeviceStatistics deviceStatistics = null)
        {
            _logger.LogDebug($"UpdateGeoLocationAsync device = {deviceRegistration.SerialNumber} geoLocation = ({geoLocation.Latitude}, {geoLocation.Longitude})");
            // Unlike UpdateDevicePresence, this always queues an update, because a geolocation is
            // always given.
            HandleUpdate(deviceRegistration, status =>
            {
                status.GeoLocation = _deviceStatusMutator.Convert(geoLocation);
                UpdateDeviceStatistics(status, deviceRegistration.SerialNumber, deviceStatistics?.BatteryLevel, deviceStatistics?.CellularSignalStrength);
            });
        }

        public void UpdateCameras(DeviceRegistration deviceRegistration, IList<DeviceCamera> cameras, IList<DeviceMicrophone> microphones, DeviceStatistics deviceStatistics = null)
        {
            var serialNumber = deviceRegistration.SerialNumber;

            // Throws before anything is cached or queued, so a device never reports an empty
            // camera list.
            if (cameras.Count == 0)
            {
                throw new AgentException($"No status provided for device '{serialNumber}' cameras");
            }

            var cameraModels = cameras.Select(x => _deviceStatusMutator.Convert(x)).ToList();
            var micModels = microphones.Select(x => _deviceStatusMutator.Convert(x)).ToList();

            // Recording if any camera is recording: for example, two cameras with one recording
            // and one stopped give recording.
            var recordingState = cameraModels.Any(x => x.RecordingState == DeviceRecordingState.recording)
                ? DeviceRecordingState.recording
                : DeviceRecordingState.stopped;

            // Available if any camera has an available stream, otherwise unavailable.
            var streamState = cameraModels.Any(x => x.StreamingState == DeviceStreamState.available)
                ? DeviceStreamState.available
                : DeviceStreamState.unavailable;

            // The WS stream is reported available only when WebRTC streaming is available and the
            // session also advertises LiveStreamingVmex.
            var wsStreamState = (streamState == DeviceStreamState.available && IsDeviceVmexStreamingCapable(serialNumber)) ?
                DeviceStreamState.available :
                DeviceStreamState.unavailable;

            // Nothing is logged or queued when a known device's stored state returns false from
            // Update; a device with no stored state is always queued.
            if (UpdateLocalDeviceState(serialNumber, recordingState: recordingState, streamState: streamState, batteryLevel: deviceStatistics?.BatteryLevel, cellularSignalStrength: deviceStatistics?.CellularSignalStrength, cameras: cameraModels, mics: micModels))
            {
                foreach (var camera in cameras)
                {
                    _logger.LogDebug($"UpdateCamerasAsync: device = {serialNumber}, camera = {camera.Name}, on = {camera.IsOn}, recording = {camera.Recording.Status.IsActive}, live streaming = (capable: {camera.LiveStreaming.Status.IsCapable}, active: {camera.LiveStreaming.Status.IsActive})");
                }

                HandleUpdate(deviceRegistration, status =>
                {
                    status.Recording = recordingState;
                    status.WebRtcStream = streamState;
                    status.WsStream = wsStreamState;
                    status.Cameras = cameraModels;
                    status.Mics = micModels;
                    UpdateDeviceStatistics(status, serialNumber, deviceStatistics?.BatteryLevel, deviceStatistics?.CellularSignalStrength);
                });
            }
        }

        public void CommandComplete(ExternalAgentCommandResponseModel response)
        {
            _logger.LogDebug($"CommandComplete response ID = {response.Id}, success = {response.Success}");

            lock (_sendMutex)
            {
                _pendingCommandResponses.Add(response);
            }

            // Queued responses wait until registration if the agent is not registered yet.
            TrySendStatusBackground();
        }

        public void UpdateDeviceStatus(DeviceRegistration deviceRegistration, PushUploadStatusModel pushUploads, bool fullyCharged, int batteryLevel)
        {
            var serialNumber = deviceRegistration.SerialNumber;
            // Unlike UpdateDeviceStatistics, fullyCharged comes from the caller instead of being
            // worked out from a battery level of 100.
            if (UpdateLocalDeviceState(serialNumber, eventsSizeOnDisk: pushUploads.VideosAwaitingUploadSize, eventsOnDisk: pushUploads.VideosAwaitingUploadCount, fullyCharged: fullyCharged, batteryLevel: batteryLevel))
            {
                HandleUpdate(deviceRegistration, status =>
                {
                    // Docked here means the session is available for checkout, as read at the
                    // moment the update runs.
                    status.BatteryStatus = GetBatteryStatus(IsDeviceDocked(deviceRegistration.SerialNumber), fullyCharged, batteryLevel);
                    status.PushUploadStatus = pushUploads;
                });
            }
        }

        /// <summary>
        /// Changes only the fields whose input is not null, so partial statistics leave earlier
        /// values in the pending model as they were.
        /// </summary>
        private void UpdateDeviceStatistics(ExternalAgentDeviceModel model, string serialNumber, int? batteryLevel, int? cellularSignalStrength)
        {
            var isDocked = IsDeviceDocked(serialNumber);
            
            if (batteryLevel != null)
            {
                // Example: docked at 100 gives full, docked at 80 gives charging, and undocked at
                // any level gives unknown on battery.
                model.BatteryStatus = GetBatteryStatus(isDocked, batteryLevel == 100, batteryLevel.Value);
            }
            if (cellularSignalStrength != null)
            {
                // Keeps an existing location, including any dock detail, but overwrites Docked
                // with the value read from the session.
                model.Location ??= new ExternalAgentDeviceLocationModel();
                model.Location.Lte = new LteLocationModel(cellularSignalStrength);
                model.Location.Docked = isDocked;
            }
        }

        /// <summary>
        /// The updater runs under _sendMutex so that a sender cannot take the model while it is
        /// only partly written; the send attempt comes after the lock is released.
        /// </summary>
        private void HandleUpdate(DeviceRegistration deviceRegistration, Action<ExternalAgentDeviceModel> statusUpdater)
        {
            // Check that we have an existing status - or create an empty one:
            lock (_sendMutex)
            {
                var status = GetPendingStatusOrPut(deviceRegistration);
                statusUpdater(status);
            }

            // Try and send the update
            TrySendStatusBackground();
        }

        private void TrySendStatusBackground()
        {
            lock (_sendMutex)
            {
                // All three checks run under the lock, so a sender finishing at the same moment
                // either sees the new update or leaves _sending false for this call to start one.
                if (_registered && !_sending && HasUpdates())
                {
                    SendStatusBackground();
                }
            }
        }

        /// <summary>
        /// Did is set only when the model is created; later updates reuse the model as it stands.
        /// </summary>
        private ExternalAgentDeviceModel GetPendingStatusOrPut(DeviceRegistration deviceRegistration)
        {
            lock (_sendMutex)
            {
                if (_pendingStatusUpdates.TryGetValue(deviceRegistration.SerialNumber, out var status))
                {
                    return status;
                }

                status = new ExternalAgentDeviceModel()
                {
                    Did = deviceRegistration.Did
                };
                _pendingStatusUpdates[deviceRegistration.SerialNumber] = status;

                return status;
            }
        }

        /// <summary>
        /// _sending is set before the task starts. Because callers hold _sendMutex, the first batch
        /// is taken synchronously on this thread. The continuation only logs a failure or
        /// cancellation; it does not retry.
        /// </summary>
        private void SendStatusBackground()
        {
            _sending = true;
            SendStatusAsync().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    _logger.LogError(task.Exception, "Background send status failed");
                }
                else if (task.IsCanceled)
                {
                    _logger.LogError("Background send status task was cancelled");
                }
            }).ConfigureAwait(false);
        }

        private async Task SendStatusAsync()
        {
            // Loops while _sending is true, so updates that arrive during a post are picked up
            // without starting another sender.
            while (_sending)
            {
                ExternalAgentStatusModel statusModel;
                lock (_sendMutex)
                {
                    // Example: with no previous number the model carries sequence 1 and previous
                    // null, and the field becomes 1; the next post carries 2 with previous 1.
                    statusModel = new ExternalAgentStatusModel(_agentId, (_lastSequenceNumber ?? 0) + 1, _lastSequenceNumber);
                    _lastSequenceNumber = _lastSequenceNumber.GetValueOrDefault() + 1;

                    if (_pendingStatusUpdates.Count > 0)
                    {
                        statusModel.DeviceStatuses.AddRange(_pendingStatusUpdates.Values);
                        // Clearing the dictionary means updates that arrive after this point
                        // create new models for the next batch.
                        _pendingStatusUpdates.Clear();
                    }

                    if (_pendingCommandResponses.Count > 0)
                    {
                        statusModel.CommandResponses.AddRange(_pendingCommandResponses);
                        _pendingCommandResponses.Clear();
                    }
                }

                // Any status updates we don't handle will be lost (assuming we've reset the sequence counter) - which
                // lets us send the _complete_ state to the agent once it has been re-registered
                try
                {
                    // The post runs outside the lock so that updates can keep queuing while it is
                    // in flight.
                    await _agentClient.PostStatusAsync(statusModel);
                }
                catch (HttpResponseException responseException)
                {
                    _logger.LogError(responseException, $"Error sending status update, tearing down client: {responseException.Value}");
                    // Clearing _registered and the sequence number makes later
                    // TrySendStatusBackground calls hold their updates until RegisterAsync runs
                    // again. Cancelling the feed token ends PollFeedAsync, so the loop in
                    // Initialise re-registers.
                    ResetAgent();
                    lock (_sendMutex)
                    {
                        _sending = false;
                    }
                    throw;
                }
                catch (Exception)
                {
                    // A network error or timeout tears down the client the same way, and must not
                    // leave _sending set, or no status is sent again.
                    ResetAgent();
                    lock (_sendMutex)
                    {
                        _sending = false;
                    }
                    throw;
                }

                lock (_sendMutex)
                {
                    // The loop ends only when nothing is pending; the last check and the clearing
                    // of _sending happen under one lock, so nothing is left stranded.
                    _sending = HasUpdates();
                }
            }
        }

        /// <summary>
        /// The first call for a serial stores all given values and returns true. Later calls pass
        /// the values to the stored state, and its result decides whether the caller queues
        /// anything.
        /// </summary>
        private bool UpdateLocalDeviceState(
            string serial,
            long? eventsSizeOnDisk = null,
            int? eventsOnDisk = null,
            bool? fullyCharged = null,
            DeviceRecordingState? recordingState = null, 
            DeviceStreamState? streamState = null, 
            int? batteryLevel = null, 
            int? cellularSignalStrength = null, 
            IList<ExternalAgentDeviceCameraModel> cameras = null, 
            IList<ExternalAgentDeviceMicrophoneModel> mics = null)
        {
            lock (_deviceStates)
            {
                if (_deviceStates.TryGetValue(serial, out var stats))
                {
                    return stats.Update(eventsSizeOnDisk, eventsOnDisk, fullyCharged, recordingState, streamState, batteryLevel, cellularSignalStrength, cameras, mics);
                }

                _deviceStates[serial] = new AgentDeviceState
                {
                    EventsOnDisk = eventsOnDisk,
                    EventsSizeOnDisk = eventsSizeOnDisk,
                    FullyCharged = fullyCharged,
                    RecordingState = recordingState,
                    StreamState = streamState,
                    BatteryLevel = batteryLevel,
                    CellularSignalStrength = cellularSignalStrength,
                    Cameras = cameras,
                    Mics = mics
                };
                return true;
            }
        }

        /// <summary>
        /// Docked is taken to mean the device has a session that is available for checkout; a
        /// device without a session counts as undocked.
        /// </summary>
        private bool IsDeviceDocked(string serialNumber)
        {
            var deviceSession = _deviceSessionRegistry.GetDeviceSessionBySerialNumber(serialNumber);
            return deviceSession != null && deviceSession.AvailableForCheckout;
        }

        private bool IsDeviceVmexStreamingCapable(string serialNumber)
        {
            var deviceSession = _deviceSessionRegistry.GetDeviceSessionBySerialNumber(serialNumber);
            // Capable only when the session exists, lists its capabilities and includes
            // LiveStreamingVmex.
            return deviceSession != null && deviceSession.SessionCapabilities != null && deviceSession.SessionCapabilities.Contains(SessionCapability.LiveStreamingVmex);
        }

        /// <summary>
        /// Docked gives full or charging with no power status. Undocked gives an unknown charge
        /// state on battery power, whatever the fullyCharged value is.
        /// </summary>
        private static BatteryStatus GetBatteryStatus(bool docked, bool fullyCharged, int percentage)
        {
            ChargerStatus chargeStatus;
            PowerStatus? powerStatus;
            if (docked)
            {
                chargeStatus = fullyCharged ? ChargerStatus.full : ChargerStatus.charging;
                powerStatus = null;
            }
            else
            {
                chargeStatus = ChargerStatus.unknown;
                powerStatus = PowerStatus.battery;
            }

            return new BatteryStatus(chargeStatus, powerStatus, percentage);
        }

        private bool HasUpdates()
        {
            // Callers hold _sendMutex when they call this, because it reads both pending
            // collections.
            return (_pendingStatusUpdates.Count > 0 || _pendingCommandResponses.Count > 0);
        }
    }
}
