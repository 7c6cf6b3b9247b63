using Minotor.Boundary.Agent;
using Minotor.Boundary.Agent.Events;
using Minotor.Boundary.Agent.Feed;
using Minotor.Boundary.Agent.Mutators;
using Minotor.Boundary.Clients;
using Minotor.Boundary.Serialization;

namespace Minotor.Boundary.WebAPI.Binders
{
    /// <summary>
    /// Registers the agent link to the Core server: its one HTTP client, status and push managers,
    /// the feed with its command processors, and the device assignment handlers.
    /// </summary>
    public static class AgentServiceCollectionExtensions
    {
        public const string AgentHttpClientName = "agent";

        public static IServiceCollection AddAgentServices(this IServiceCollection services, IConfiguration configuration)
        {
            // One long-lived client: it keeps the base address, Authorization header, feed id and
            // cookies set at login. Per-request timeouts come from TimeoutHandler, so the client's
            // own timeout must not cut the long poll or a 6 hour upload.
            services.AddTransient<TimeoutHandler>();
            services.AddHttpClient(AgentHttpClientName, client => client.Timeout = Timeout.InfiniteTimeSpan)
                .AddHttpMessageHandler<TimeoutHandler>();
            services.AddSingleton<IAgentClient>(sp => new AgentClient(
                sp.GetRequiredService<IHttpClientFactory>().CreateClient(AgentHttpClientName),
                sp.GetRequiredService<IJsonSerializer>(),
                sp.GetRequiredService<ILogger<AgentClient>>()));

            services.AddSingleton<IAgentStatusManager, AgentStatusManager>();
            services.AddSingleton<IAgentFilePushManager, AgentFilePushManager>();
            services.AddSingleton<IAgentGridEventsManager, AgentGridEventsManager>();
            services.AddSingleton<IDeviceRoamingModeQualifier, DeviceRoamingModeQualifier>();
            services.AddScoped<IUserIdProvider, UserIdProvider>();

            services.AddSingleton<IDeviceStatusMutator, DeviceStatusMutator>();
            services.AddSingleton<IOfficerMutator, OfficerMutator>();
            services.AddSingleton<IEventMutator, EventMutator>();

            services.AddSingleton<AgentFeedProcessorFactory>();
            services.AddTransient<AgentEventCommandsProcessor>();

            services.AddSingleton<ExternalAgentCommandProcessorFactory>();
            services.AddTransient<GetStateCaptureCommandProcessor>();
            services.AddTransient<RatfIntervalsCommandProcessor>();
            services.AddTransient<RatfCreateCommandProcessor>();
            services.AddTransient<GetAssignCommandProcessor>();
            services.AddTransient<GetUnassignCommandProcessor>();
            services.AddTransient<WsStreamCommandProcessor>();
            services.AddTransient<WebRtcInitiateCommandProcessor>();
            services.AddTransient<WebRtcSdpAnswerCommandProcessor>();
            services.AddTransient<WebRtcStopCommandProcessor>();
            services.AddTransient<RemoteRecordingStartCommandProcessor>();
            services.AddTransient<RemoteRecordingStopCommandProcessor>();

            services.AddSingleton<DeviceAssignmentHandlerFactory>();
            services.AddScoped<BwcAssignmentHandler>();
            services.AddScoped<VehicleAssignmentHandler>();

            return services;
        }
    }
}
