using System.Collections.Concurrent;
using CoreServer;
using Microsoft.Extensions.DependencyInjection;
using Minotor.Boundary.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Npgsql;
using Xunit;

namespace Minotor.Boundary.Tests;

/// <summary>
/// The Core server's stand-in on a loopback port, and Boundary started against it as Program.cs joins it.
/// </summary>
public class BoundaryFixture : IAsyncLifetime
{
    public const string ConnectionString = "Host=127.0.0.1;Port=5432;Database=pss;Username=pss;Password=pss";

    private const string WebServerConfig =
        "{\"publicAddresses\":[{\"url\":\"https://127.0.0.1:8444\",\"functions\":[\"DEVICE\",\"EMAPI\"]}],\"listenAddresses\":[{\"port\":8444,\"functions\":[\"EMAPI\"]}]}";

    public WebApplication CoreServerApp { get; private set; }

    public CoreServerState Core { get; private set; }

    public WebApplicationFactory<Program> Factory { get; private set; }

    public IServiceProvider Services => Factory.Services;

    /// <summary>
    /// Exit codes the error handler asked for; the test host must not exit.
    /// </summary>
    public ConcurrentQueue<int> ExitCodes { get; } = new();

    private static readonly Lazy<Task> Seeding = new(SeedOnceAsync);

    /// <summary>The shared settings row and local basestation, made once for all fixtures.</summary>
    public static Task SeedAsync() => Seeding.Value;

    private static async Task SeedOnceAsync()
    {
        // The first settings row is everyone's; made only when there is none. A local basestation
        // likewise (configuration generation needs one).
        await Sql(@"INSERT INTO settings (default_anonymous_link_expiry_time, web_server_config, agency_id, enable_mothballed_downloads,
                      auto_file_export_mode, device_security_admin_password_hashed, firmware_auto_upgrade_enabled,
                      firmware_vehicle_auto_upgrade_enabled, usb_transfer_config, version)
                    SELECT 0, @p0, gen_random_uuid(), false, 0, 'pbkdf2:sha256:1000:c2FsdHNhbHQ=:aGFzaGhhc2g=', false, false, '{""enabled"":true}', 0
                    WHERE NOT EXISTS (SELECT 1 FROM settings)", WebServerConfig);
        // A row made before, by hand or an older run, may lack what configuration generation, firmware
        // and the key download read: only those empty columns are filled in.
        await Sql(@"UPDATE settings SET web_server_config = COALESCE(web_server_config, @p0),
                      device_security_admin_password_hashed = COALESCE(device_security_admin_password_hashed, 'pbkdf2:sha256:1000:c2FsdHNhbHQ=:aGFzaGhhc2g='),
                      usb_transfer_config = COALESCE(usb_transfer_config, '{""enabled"":true}')
                    WHERE id = (SELECT min(id) FROM settings)", WebServerConfig);
        await Sql("INSERT INTO basestation (uuid, is_local, version) SELECT gen_random_uuid()::text, true, 0 WHERE NOT EXISTS (SELECT 1 FROM basestation WHERE is_local)");
    }

    public virtual async Task InitializeAsync()
    {
        await SeedAsync();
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

    /// <summary>One scalar query on the database; the parameters are @p0, @p1, ….</summary>
    public static Task<object> Sql(string sql, params object[] parameters) =>
        ScalarAsync(sql, parameters.Select((value, i) => ("p" + i, value)).ToArray());

    /// <summary>One scalar query on the database with named parameters.</summary>
    public static async Task<object> ScalarAsync(string sql, params (string Name, object Value)[] parameters)
    {
        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
        return await command.ExecuteScalarAsync();
    }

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
