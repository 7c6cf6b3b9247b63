using System.Collections.Concurrent;
using CoreServer;
using Microsoft.Extensions.DependencyInjection;
using Minotor.Boundary.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Minotor.Boundary.Tests;

/// <summary>
/// The Core server's stand-in on a loopback port, and Boundary started against it as Program.cs joins it.
/// </summary>
public class BoundaryFixture : IAsyncLifetime
{
    public WebApplication CoreServerApp { get; private set; }

    public CoreServerState Core { get; private set; }

    public WebApplicationFactory<Program> Factory { get; private set; }

    public IServiceProvider Services => Factory.Services;

    /// <summary>
    /// Exit codes the error handler asked for; the test host must not exit.
    /// </summary>
    public ConcurrentQueue<int> ExitCodes { get; } = new();

    public virtual async Task InitializeAsync()
    {
        (CoreServerApp, Core) = await CoreServerHost.StartAsync("--urls", "http://127.0.0.1:0", "--FeedPollSeconds=1");
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
        {
            builder.UseSetting("Core:Host", "127.0.0.1");
            builder.UseSetting("Core:Port", Core.Port.ToString());
            builder.UseSetting("Core:Password", "grid");
            Configure(builder);
        });
        Start();
        Services.GetRequiredService<IApplicationErrorHandler>().HandleError = ExitCodes.Enqueue;
        await Core.WaitForAsync(s => s.ReadySeen && s.LoginCount > 0 ? "ready" : null, TimeSpan.FromSeconds(30));
    }

    /// <summary>Settings of this fixture's Boundary beside the stand-in's address.</summary>
    protected virtual void Configure(IWebHostBuilder builder)
    {
    }

    /// <summary>Starts Boundary on the in-memory test server.</summary>
    protected virtual void Start() => _ = Factory.Server;

    public virtual async Task DisposeAsync()
    {
        await Factory.DisposeAsync();
        await CoreServerApp.DisposeAsync();
    }
}

[CollectionDefinition(Name)]
public class BoundaryCollection : ICollectionFixture<BoundaryFixture>
{
    public const string Name = "Boundary";
}
