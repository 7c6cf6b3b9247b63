/*
 * Registers the grid client to the Core server, its message conversion, handler factory and
 * retries, and the critical application error handler. It also starts GridConnectionWorker as a
 * hosted service, which runs the grid connection for the life of the host.
 */
using Minotor.Boundary.Clients;
using Minotor.Boundary.Services;
using Minotor.Boundary.Services.Logging;
using Minotor.Boundary.WebAPI.Infrastructure;

namespace Minotor.Boundary.WebAPI.Binders
{
    /// <summary>
    /// Registers the grid connection to the Core server and the critical error handling.
    /// </summary>
    public static class GridServiceCollectionExtensions
    {
        public static IServiceCollection AddGridServices(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddSingleton<GridClient>();
            // Both interfaces forward to the one GridClient singleton, so the grid client and the
            // error notifier are the same object.
            services.AddSingleton<IGridClient>(sp => sp.GetRequiredService<GridClient>());
            services.AddSingleton<IErrorNotifier>(sp => sp.GetRequiredService<GridClient>());
            services.AddSingleton(new ClientWebSocketFactory());
            services.AddSingleton<IMessageConverter, DefaultMessageConverter>();
            services.AddSingleton<GridMessageHandlerFactory>();
            services.AddSingleton<IRetryProcessor, PollyRetryProcessor>();
            // The instance id is generated once, at registration, so it stays fixed for the life
            // of the process.
            services.AddSingleton<IServiceInfoBuilder>(new ServiceInfoBuilder().GenerateInstanceId());
            services.AddSingleton<IDeviceIdProvider, DefaultDeviceIdProvider>();

            services.AddSingleton<IErrorTypeMapper<int>, ErrorTypeToExitCodeMapper>();
            // A factory is needed because the constructor also takes ErrorType values, which the
            // container cannot supply.
            services.AddSingleton<IApplicationErrorHandler>(sp => new CriticalApplicationErrorHandler(
                sp.GetRequiredService<IErrorNotifier>(),
                sp.GetRequiredService<IErrorTypeMapper<int>>(),
                sp.GetRequiredService<IExceptionLogger<CriticalApplicationErrorHandler>>(),
                ErrorType.AgentError,
                ErrorType.DatabaseError));

            services.AddHostedService<GridConnectionWorker>();

            return services;
        }
    }
}
