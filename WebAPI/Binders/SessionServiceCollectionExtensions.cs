/*
 * Registers the WG device session services: registry, factories, message handling and validation,
 * the check-in WebSocket handler and the debug command services. When the boolean "test-mode"
 * setting is true, later registrations replace the session registry and device id provider for
 * single resolution. A test certificates provider is added alongside the existing ones.
 */
using Minotor.Boundary.Clients;
using Minotor.Boundary.Services;
using Minotor.Boundary.Services.WG;
using Minotor.Boundary.Services.WG.Mutators;
using Minotor.Boundary.Services.WG.Test;
using Minotor.Boundary.WebAPI.Test;
using Minotor.Boundary.WG;
using Minotor.Boundary.WG.Messages;
using Minotor.Boundary.WG.Validators;

namespace Minotor.Boundary.WebAPI.Binders
{
    /// <summary>
    /// Registers the WG device sessions: the session registry, the /checkin WebSocket handling and
    /// the debug device commands; in test mode the test session id substitutions.
    /// </summary>
    public static class SessionServiceCollectionExtensions
    {
        public static IServiceCollection AddSessionServices(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<IDeviceSessionRegistry, DeviceSessionRegistry>();
            services.AddSingleton<DeviceSessionFactory>();
            services.AddSingleton<WebSocketSessionFactory>();
            services.AddSingleton<DeviceMessageHandlerFactory>();
            services.AddSingleton<IDeviceSessionFailureHandler, DeviceSessionFailureHandler>();
            services.AddSingleton<IAssignmentInfoResolver, AssignmentInfoResolver>();
            services.AddSingleton<IDeviceResolver, DeviceResolver>();
            // Qualified to pick the WG.Mutators interface. A different IDeviceMessageMutator is
            // registered in AddConfigServices.
            services.AddSingleton<WG.Mutators.IDeviceMessageMutator, WG.Mutators.DeviceMessageMutator>();
            services.AddSingleton<FluentValidation.IValidator<CheckInDeviceMessage>, CheckInDeviceMessageValidator>();
            // One per connection: each keeps its own token source, queue and event.
            services.AddTransient<IWebSocketHandler, DeviceCheckInHandler>();
            services.AddTransient<IMessagePollController, MessagePollController>();

            // Debug device commands (DeviceCommandsController)
            services.AddTransient<IDeviceCommandService, DeviceCommandService>();
            services.AddSingleton<IDeviceCommandMutator, DeviceCommandMutator>();

            // GetValue<bool> yields false when the key is missing, so test mode is off by default.
            if (configuration.GetValue<bool>("test-mode"))
            {
                services.AddSingleton<TestDeviceIdProvider>();
                services.AddSingleton<TestDeviceSessionFactory>();
                // Added after the default registry above, so single resolution, ServiceBinder's
                // included, gets the test registry. The default registration still appears in
                // GetServices.
                services.AddSingleton<IDeviceSessionRegistry, TestDeviceSessionRegistry>();
                // Forwards to the one TestDeviceIdProvider singleton. It overrides
                // DefaultDeviceIdProvider from AddGridServices, which runs earlier.
                services.AddSingleton<IDeviceIdProvider>(sp => sp.GetRequiredService<TestDeviceIdProvider>());
                // Adds rather than replaces: the list built in AddBoundaryServices holds both
                // trusted providers.
                services.AddSingleton<ITrustedCertificatesProvider, TestCertificatesProvider>();
            }

            return services;
        }
    }
}
