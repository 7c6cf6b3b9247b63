/*
 * Joins events to handlers in the constructor, so nothing is wired until the container builds this
 * singleton. On the grid ACCEPT it configures and probes the database, applies the enabled device
 * operations and general settings, and then starts agent status reporting. Failures there go to
 * the application error handler. Device session registration, update and removal are forwarded to
 * the grid client and the agent status manager. On application stop, all device sessions are
 * closed and the grid is disconnected, waiting at most 10 seconds.
 */
using Minotor.Boundary.Agent;
using Minotor.Boundary.Agent.Events;
using Minotor.Boundary.Clients;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Services;
using Minotor.Boundary.WebAPI.Database;
using Minotor.Boundary.WebAPI.DeviceOperations;
using Minotor.Boundary.WG;

namespace Minotor.Boundary.WebAPI.Binders
{
    /// <summary>
    /// Joins the parts' events to their handlers when the application starts.
    /// </summary>
    public class ServiceBinder
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IApplicationErrorHandler _applicationErrorHandler;
        private readonly DatabaseConfigurator _databaseConfigurator;
        private readonly EnabledDeviceOperationsBuilder _enabledDeviceOperationsBuilder;
        private readonly GeneralSettings _generalSettings;
        private readonly IAgentStatusManager _agentStatusManager;
        private readonly IGridClient _gridClient;
        private readonly IHostApplicationLifetime _lifetime;
        private readonly ILogger<ServiceBinder> _logger;

        public ServiceBinder(IServiceScopeFactory serviceScopeFactory, IApplicationErrorHandler applicationErrorHandler,
            DatabaseConfigurator databaseConfigurator, EnabledDeviceOperationsBuilder enabledDeviceOperationsBuilder,
            GeneralSettings generalSettings, IAgentStatusManager agentStatusManager, IAgentGridEventsManager agentGridEventsManager,
            IGridClient gridClient, IDeviceSessionRegistry deviceSessionRegistry, IHostApplicationLifetime lifetime,
            ILogger<ServiceBinder> logger)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _applicationErrorHandler = applicationErrorHandler;
            _databaseConfigurator = databaseConfigurator;
            _enabledDeviceOperationsBuilder = enabledDeviceOperationsBuilder;
            _generalSettings = generalSettings;
            _agentStatusManager = agentStatusManager;
            _gridClient = gridClient;
            _lifetime = lifetime;
            _logger = logger;

            // Fire-and-forget: the discard lets the event return at once. OnGridAcceptedAsync
            // routes its own exceptions to the error handler.
            agentGridEventsManager.GridAcceptedEvent += (_, e) => _ = OnGridAcceptedAsync(e.AcceptMessage);
            // A closed grid session is handed to the error handler as a GridError, without
            // awaiting.
            gridClient.GridSessionCloseEvent += (_, _) => _ = _applicationErrorHandler.HandleAsync(ErrorType.GridError, "Grid session closed");
            // These handlers take (sender, args) and return Task. The register handler passes its
            // result back by setting args.DeviceRegistration.
            deviceSessionRegistry.RegisterDeviceEvent += OnRegisterDeviceAsync;
            deviceSessionRegistry.UpdateDeviceSessionEvent += OnUpdateDeviceSessionAsync;
            deviceSessionRegistry.UnregisterDeviceSessionEvent += OnUnregisterDeviceSessionAsync;
            // Blocks the stopping callback for up to 10 seconds. If closing takes longer, shutdown
            // goes on while the task is still running, and its result is never observed.
            lifetime.ApplicationStopping.Register(() => OnStoppingAsync(deviceSessionRegistry).Wait(TimeSpan.FromSeconds(10)));
        }

        /// <summary>
        /// The order is required: the database must be configured and reachable before operations
        /// and settings are applied, and agent initialisation comes last. An early return therefore
        /// leaves the agent uninitialised.
        /// </summary>
        private async Task OnGridAcceptedAsync(Clients.Messages.AcceptMessage acceptMessage)
        {
            try
            {
                // GridConnectionWorker hands on only a successful ACCEPT, once per start.
                if (acceptMessage.Config == null)
                {
                    await _applicationErrorHandler.HandleAsync(ErrorType.StartupError, "The Core server's ACCEPT carries no configuration");
                    return;
                }

                var config = acceptMessage.Config;
                bool databaseReachable;
                try
                {
                    _databaseConfigurator.Configure(config);
                    // The probe's scope is created after Configure, so any PssDbContext it
                    // resolves sees the new options. The scope is disposed at the end of the try
                    // block.
                    using var scope = _serviceScopeFactory.CreateScope();
                    databaseReachable = scope.ServiceProvider.GetRequiredService<IDatabaseProbe>().CanConnect();
                }
                catch (Exception e)
                {
                    // A configuration or probe exception counts as unreachable, so it is reported
                    // as a DatabaseError rather than the outer StartupError.
                    _logger.LogError(e, "Failed to configure the database");
                    databaseReachable = false;
                }

                if (!databaseReachable)
                {
                    await _applicationErrorHandler.HandleAsync(ErrorType.DatabaseError, "The database is not reachable");
                    return;
                }

                _enabledDeviceOperationsBuilder.Use(config.EnabledDeviceOperations);
                _generalSettings.VehicleAdminPasswordMD5Hash = config.VehicleAdminPasswordMD5Hash;
                _generalSettings.ParGroupKey = config.ParGroupKey;
                _generalSettings.RfidConfig = config.RfidConfig;

                // Agent status reporting receives the ApplicationStopping token.
                _agentStatusManager.Initialise(config, _lifetime.ApplicationStopping);
            }
            catch (Exception e)
            {
                // Anything else thrown, including from Initialise, becomes a StartupError.
                await _applicationErrorHandler.HandleAsync(ErrorType.StartupError, e);
            }
        }

        private async Task OnRegisterDeviceAsync(object sender, RegisterDeviceEventArgs args)
        {
            // Not caught here, so a failed grid registration reaches whoever raised the event.
            args.DeviceRegistration = await _gridClient.RegisterDeviceAsync(args.Device);
        }

        private Task OnUpdateDeviceSessionAsync(object sender, DeviceSessionEventArgs args)
        {
            try
            {
                var session = args.DeviceSession;
                // Failures are only logged, so a failed status report does not stop the session
                // update.
                _agentStatusManager.UpdateConnectedState(session.DeviceRegistration, true, session.AvailableForCheckout,
                    session.SessionCapabilities, session.Location, session.RoamingProfiles);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to report the device session as connected");
            }

            return Task.CompletedTask;
        }

        private async Task OnUnregisterDeviceSessionAsync(object sender, DeviceSessionEventArgs args)
        {
            try
            {
                // Marks the device disconnected before unregistering it from the grid. If this
                // status update throws, the unregister is skipped and only the error is logged.
                _agentStatusManager.UpdateConnectedState(args.DeviceSession.DeviceRegistration, false);
                await _gridClient.UnregisterDeviceAsync(args.DeviceSession.DeviceRegistration);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to report the end of the device session");
            }
        }

        private async Task OnStoppingAsync(IDeviceSessionRegistry deviceSessionRegistry)
        {
            try
            {
                // Sessions close while the grid connection is still open. Disconnecting first
                // would leave any grid call made during their closing without a connection.
                await deviceSessionRegistry.CloseAllDeviceSessionsAsync();
                await _gridClient.DisconnectAsync();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to close the device sessions and the grid connection");
            }
        }
    }
}
