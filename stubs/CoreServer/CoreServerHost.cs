// Stand-in for the Core server, for Boundary's tests and local runs: entry point and host setup.
using Microsoft.AspNetCore.Server.Kestrel.Core;

namespace CoreServer;

public static class CoreServerHost
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>Builds the stand-in; settings come from its embedded appsettings.json, then
    /// CORESERVER_* environment variables, then args (e.g. --urls http://127.0.0.1:0 --Database:Password=x).</summary>
    public static WebApplication Build(string[] args)
    {
        args ??= Array.Empty<string>();
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory,
        });
        // Only its own settings: a host process (a test run) may carry the main program's settings.
        builder.Configuration.Sources.Clear();
        using (var resource = typeof(CoreServerHost).Assembly.GetManifestResourceStream("CoreServer.appsettings.json"))
        {
            var bytes = new MemoryStream();
            resource!.CopyTo(bytes);
            bytes.Position = 0;
            builder.Configuration.AddJsonStream(bytes);
        }
        builder.Configuration.AddEnvironmentVariables("CORESERVER_");
        builder.Configuration.AddCommandLine(args);

        builder.Services.Configure<KestrelServerOptions>(o => o.Limits.MaxRequestBodySize = null);
        builder.Services.AddSingleton<CoreServerState>();

        var app = builder.Build();
        var state = app.Services.GetRequiredService<CoreServerState>();
        app.Lifetime.ApplicationStopping.Register(() => state.CloseGridConnectionsAsync().Wait(TimeSpan.FromSeconds(5)));

        app.UseWebSockets();
        GridEndpoint.Map(app);
        AgentApi.Map(app);
        return app;
    }

    /// <summary>Builds and starts the stand-in; the state tells its address (BaseAddress, GridUri).</summary>
    public static async Task<(WebApplication App, CoreServerState State)> StartAsync(params string[] args)
    {
        var app = Build(args);
        await app.StartAsync();
        return (app, app.Services.GetRequiredService<CoreServerState>());
    }
}
