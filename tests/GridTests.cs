/*
 * Tests the Boundary's grid connection to a core server host that GridFixture starts in-process,
 * plus unit tests of DefaultMessageConverter's frame layout. That layout is one length byte, the
 * message type name in UTF-8, then a JSON body. GridFixture starts the core server first, points
 * the WebApplicationFactory at its port, and replaces logging, retries and the application error
 * handler, so tests can read captured log lines and exit codes. The class fixture serves tests
 * that leave the connection running. Tests that stop, break or misconfigure it build and dispose
 * their own GridFixture.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using CoreServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Minotor.Boundary.Clients;
using Minotor.Boundary.Clients.Messages;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Serialization;
using Minotor.Boundary.Services;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace Minotor.Boundary.Tests;

/// <summary>
/// One GridFixture is shared by every test in this class that does not build its own.
/// </summary>
public class GridTests : IClassFixture<GridFixture>
{
    private readonly GridFixture _fixture;

    public GridTests(GridFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task Accept_ConfiguresTheDatabaseAndTheEnabledOperationsFromTheStandIn()
    {
        var f = _fixture;
        // The probe returns null until ConfigurationUpdate turns true, so WaitForAsync keeps
        // polling until Core's settings have been applied.
        var operations = await GridFixture.WaitForAsync(() =>
        {
            var current = f.Services.GetRequiredService<EnabledDeviceOperations>();
            return current.ConfigurationUpdate ? current : null;
        });

        Assert.True(f.Core.HelloSeen && f.Core.ReadySeen);
        Assert.NotNull(operations);
        // Each operation is compared on its own; the default CoreArgs turn FirmwareUpgrade off, so
        // the two settings differ.
        Assert.Equal(f.Core.Settings.EnabledDeviceOperations.ConfigurationUpdate, operations.ConfigurationUpdate);
        Assert.Equal(f.Core.Settings.EnabledDeviceOperations.FirmwareUpgrade, operations.FirmwareUpgrade);
        // The connection string the Boundary logs must come from what Core sent during accept.
        Assert.Contains(f.Log, l => l.EndsWith("Attempting to connect to database with connectionString: Host=127.0.0.1:5432;Database=pss;Username=pss"));
        Assert.Contains(f.Log, l => l.Contains("Trying to connect to database"));
        Assert.DoesNotContain(f.Log, l => l.Contains("Failed to connect to database"));
        // A successful start reports no exit code.
        Assert.Empty(f.ExitCodes);
    }

    [Fact]
    public async Task RegisterAndLookupDevice_OverTheGrid_GiveTheDidOfTheDatabaseRow()
    {
        // The device row must exist before registration, because the Did returned over the grid is
        // that row's long_id.
        var (serial, longId) = await InsertDeviceAsync();
        var grid = _fixture.Services.GetRequiredService<IGridClient>();
        var instanceId = _fixture.Services.GetRequiredService<IServiceInfoBuilder>().Build().InstanceId;

        var registration = await grid.RegisterDeviceAsync(new Device(serial) { DeviceType = DeviceType.v700, FriendlyName = "grid test" });
        var affinity = await grid.LookupDeviceAsync(registration);

        Assert.Equal(longId, registration.Did);
        Assert.NotEqual(Guid.Empty, instanceId);
        // Core maps the registered serial to the sending Boundary instance's id.
        Assert.Equal(instanceId.ToString(), _fixture.Core.RegisteredDevices[serial]);
        // The last register message for this serial is parsed. A v700 device is sent with type
        // "BWC", and FriendlyName travels as deviceName.
        var sent = JObject.Parse(_fixture.Core.GridMessages.Last(m => m.Type == "BOUNDARY_REGISTER_DEVICE" && m.Body.Contains(serial)).Body);
        Assert.Equal("BWC", sent["type"].Value<string>());
        Assert.Equal("grid test", sent["deviceName"].Value<string>());
        Assert.Equal(instanceId, affinity.ServiceInstanceId);
        Assert.Equal(serial, affinity.SerialNumber);
    }

    [Fact]
    public async Task RegisterDevice_AnsweredWithoutDid_GivesNoRegistration()
    {
        var grid = _fixture.Services.GetRequiredService<IGridClient>();

        // No device row exists for this serial; the registration result must be null.
        var registration = await grid.RegisterDeviceAsync(new Device("GRID-NONE-" + Guid.NewGuid().ToString("N")));

        Assert.Null(registration);
    }

    [Fact]
    public async Task RegisterDevice_MessagesOver8KB_AreSentAndReceivedWhole()
    {
        // A 9000-character prefix plus the 32-character suffix gives a 9032-character serial, so
        // the message exceeds 8 KB (8192 bytes).
        var (serial, longId) = await InsertDeviceAsync(new string('S', 9000));
        var grid = _fixture.Services.GetRequiredService<IGridClient>();

        var registration = await grid.RegisterDeviceAsync(new Device(serial) { DeviceType = DeviceType.v700 });

        Assert.Equal(longId, registration.Did);
    }

    [Fact]
    public async Task Stop_ClosesTheGridWithoutReconnecting()
    {
        // A dedicated fixture is used because stopping the Boundary would break the shared one.
        await using var f = new GridFixture();
        await f.InitializeAsync();

        // Disposing the factory stops the Boundary. The one-second pause gives any reconnect
        // attempt time to be logged.
        await f.Factory.DisposeAsync();
        await Task.Delay(1000);

        Assert.Empty(f.ExitCodes);
        // No GridClient log line may mention a reconnect, and no exit code may be raised.
        Assert.DoesNotContain(f.Log, l => l.StartsWith(typeof(GridClient).FullName) && l.Contains("reconnect"));
    }

    [Fact]
    public async Task GridClosedThenGone_ReconnectsThenExitsWithTheGridErrorCode()
    {
        // Without an authHeader the agent does not start, so only the grid can end the program here.
        await using var f = new GridFixture { CoreArgs = new[] { "--AuthHeader=" } };
        await f.InitializeAsync();

        // After Core drops the connections, a ReadyCount of at least 2 means the Boundary
        // reconnected and completed a second ready handshake.
        await f.Core.CloseGridConnectionsAsync();
        Assert.True(await f.Core.WaitForAsync(s => s.ReadyCount >= 2, TimeSpan.FromSeconds(10)));
        // Core is then stopped with a one-second limit; a cancellation is expected and swallowed
        // so the test goes on to check the exit.
        using (var stop = new CancellationTokenSource(TimeSpan.FromSeconds(1)))
        {
            try { await f.CoreServerApp.StopAsync(stop.Token); }
            catch (OperationCanceledException) { }
        }

        Assert.True(await GridFixture.WaitForAsync(() => !f.ExitCodes.IsEmpty));
        // Exactly one exit code, 3, is expected.
        Assert.Equal(new[] { 3 }, f.ExitCodes);
        // At least two retry lines show that the retry processor ran before giving up.
        Assert.True(f.Log.Count(l => l.StartsWith(typeof(PollyRetryProcessor).FullName) && l.Contains("retrying")) >= 2);
    }

    [Theory]
    [InlineData("--Grid:AcceptSuccess=false", 2, null)]
    [InlineData("--Database:Password=wrong", 5, "DatabaseError")]
    public async Task Accept_RefusedOrDatabaseUnreachable_EndsWithTheMappedExitCode(string coreArg, int exitCode, string notifiedError)
    {
        // Each case passes one setting to the core server. Refusing accept should end with code 2
        // and no grid error; a wrong database password should end with code 5 and notify
        // "DatabaseError".
        await using var f = new GridFixture { CoreArgs = new[] { coreArg } };
        await f.InitializeAsync();

        Assert.True(await GridFixture.WaitForAsync(() => !f.ExitCodes.IsEmpty));
        Assert.Equal(new[] { exitCode }, f.ExitCodes);
        // The error notification can arrive after the exit code, so it is awaited only when one is
        // expected.
        if (notifiedError != null) await f.Core.WaitForAsync(s => s.GridErrors.Count, TimeSpan.FromSeconds(5));
        // SingleOrDefault gives null when no error arrived and fails if more than one did.
        Assert.Equal(notifiedError, f.Core.GridErrors.Select(e => e["errorType"]?.ToString()).SingleOrDefault());
    }

    [Fact]
    public void EncodeMessage_WritesTheTypeNameLengthTheNameAndACamelCaseBodyWithoutNulls()
    {
        var converter = new DefaultMessageConverter(new NewtonsoftJsonSerializer());

        var frame = converter.EncodeMessage(GridMessageType.BOUNDARY_REGISTER_DEVICE,
            new RegisterDeviceMessage { SerialNumber = "SN1", ServiceInstanceId = "id", Type = BoundaryRegisterDeviceType.VEHICLE });

        // "BOUNDARY_REGISTER_DEVICE" is 24 UTF-8 bytes, so the length byte is 24 and the name
        // fills bytes 1 to 24.
        Assert.Equal(24, frame[0]);
        Assert.Equal("BOUNDARY_REGISTER_DEVICE", Encoding.UTF8.GetString(frame, 1, 24));
        // The body starts at offset 1 + 24 = 25 and runs to the end of the frame.
        var body = JObject.Parse(Encoding.UTF8.GetString(frame, 25, frame.Length - 25));
        // DeepEquals ignores property order. The expected body has camelCase names and the type as
        // its string name, and no null properties.
        Assert.True(JToken.DeepEquals(JObject.Parse("{\"serialNumber\":\"SN1\",\"serviceInstanceId\":\"id\",\"type\":\"VEHICLE\"}"), body));
    }

    [Fact]
    public void DecodeMessage_ReadsTheTypeAndTheBodyUpToTheFirstZeroByte()
    {
        var converter = new DefaultMessageConverter(new NewtonsoftJsonSerializer());
        // Eight trailing zero bytes pad the frame; the decoder must stop the body at the first
        // zero.
        var frame = Frame("BOUNDARY_DEVICE_STATUS", "{\"SerialNumber\":\"SN1\",\"did\":\"D1\"}").Concat(new byte[8]).ToArray();

        var (type, body) = converter.DecodeMessage(frame);
        // The typed decode reads the same frame; "SerialNumber" in PascalCase still binds, and
        // "did" fills Did.
        var (_, message) = converter.DecodeMessage<DeviceStatusMessage>(frame);

        Assert.Equal(GridMessageType.BOUNDARY_DEVICE_STATUS, type);
        Assert.Equal("{\"SerialNumber\":\"SN1\",\"did\":\"D1\"}", body);
        Assert.Equal("SN1", message.SerialNumber);
        Assert.Equal("D1", message.Did);
        // ServiceInstanceId is absent from the body, so it stays null.
        Assert.Null(message.ServiceInstanceId);
    }

    [Fact]
    public void DecodeMessage_RejectsEmptyFramesZeroLengthNamesAndUnknownTypes()
    {
        var converter = new DefaultMessageConverter(new NewtonsoftJsonSerializer());

        // An empty frame and a zero name length (followed by the bytes of "{}") are rejected as
        // malformed data.
        Assert.Throws<InvalidDataException>(() => converter.DecodeMessage(Array.Empty<byte>()));
        Assert.Throws<InvalidDataException>(() => converter.DecodeMessage(new byte[] { 0, 0x7B, 0x7D }));
        // Names that are not message types fail differently, with GridSessionException; the
        // lower-case case shows that type names are matched case-sensitively.
        Assert.Throws<GridSessionException>(() => converter.DecodeMessage(Frame("BOUNDARY_UNKNOWN", "{}")));
        Assert.Throws<GridSessionException>(() => converter.DecodeMessage(Frame("boundary_hello", "{}")));
    }

    /// <summary>
    /// Builds a frame without padding. The (byte) cast keeps only the low 8 bits of the length, so
    /// this helper suits names under 256 bytes.
    /// </summary>
    private static byte[] Frame(string type, string json)
    {
        var name = Encoding.UTF8.GetBytes(type);
        return new[] { (byte)name.Length }.Concat(name).Concat(Encoding.UTF8.GetBytes(json)).ToArray();
    }

    /// <summary>
    /// Inserts a device row with device_type 17 directly through Core's database connection string
    /// and returns the serial and long_id it used.
    /// </summary>
    private async Task<(string Serial, string LongId)> InsertDeviceAsync(string serialPrefix = "GRID-")
    {
        var suffix = Guid.NewGuid().ToString("N");
        var (serial, longId) = (serialPrefix + suffix, "grid-did-" + suffix);
        await using var connection = new NpgsqlConnection(_fixture.Core.DatabaseConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(
            "INSERT INTO device (long_id, serial_number, deleted, device_type, firmware_auto_upgrade_enabled, assignment_state, version) " +
            "VALUES (@long_id, @serial, 0, 17, false, 0, 0)", connection);
        command.Parameters.AddWithValue("long_id", longId);
        command.Parameters.AddWithValue("serial", serial);
        await command.ExecuteNonQueryAsync();
        return (serial, longId);
    }
}

/// <summary>
/// The stand-in (with CoreArgs) and Boundary against it; the error handler's exit codes and the log are captured
/// from the start, and reconnects retry quickly (2 retries, 50 ms → 100 ms).
/// </summary>
public class GridFixture : IAsyncLifetime, IAsyncDisposable
{
    /// <summary>By default the two enabled operations differ, so a swapped or ignored setting shows.</summary>
    public string[] CoreArgs { get; init; } = { "--EnabledDeviceOperations:FirmwareUpgrade=false" };

    /// <summary>
    /// The core server's host, which disposal stops after the Boundary.
    /// </summary>
    public WebApplication CoreServerApp { get; private set; }
    /// <summary>
    /// Core's recorded state, such as registrations, grid messages and errors, which the tests
    /// inspect.
    /// </summary>
    public CoreServerState Core { get; private set; }
    public WebApplicationFactory<Program> Factory { get; private set; }
    public IServiceProvider Services => Factory.Services;
    /// <summary>
    /// Codes are collected from the start of the run, so an early failure during InitializeAsync is
    /// still recorded.
    /// </summary>
    public ConcurrentQueue<int> ExitCodes { get; } = new();
    /// <summary>"Category: message" of every log entry at Information or above.</summary>
    public ConcurrentQueue<string> Log { get; } = new();

    /// <summary>
    /// Core starts first on port 0, so the OS picks a free port, and Core.Port then tells the
    /// Boundary where to connect.
    /// </summary>
    public async Task InitializeAsync()
    {
        (CoreServerApp, Core) = await CoreServerHost.StartAsync(new[] { "--urls", "http://127.0.0.1:0" }.Concat(CoreArgs).ToArray());
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
        {
            builder.UseSetting("Core:Host", "127.0.0.1");
            builder.UseSetting("Core:Port", Core.Port.ToString());
            builder.UseSetting("Core:Password", "grid");
            builder.ConfigureServices(services =>
            {
                // Every logger the Boundary creates writes into Log.
                services.AddSingleton<ILoggerFactory>(new LoggerFactory(new[] { new CaptureLoggerProvider(Log) }));
                // Registered after the application's own services, so this retry processor is the
                // one that gets resolved.
                services.AddSingleton<IRetryProcessor>(sp => new PollyRetryProcessor(sp.GetRequiredService<ILogger<PollyRetryProcessor>>(), 2, 50, 100));
                // The handler's existing registration must be factory-based: its
                // ImplementationFactory is called to build the real handler, which is then
                // registered again last so it wins resolution.
                var handler = services.Last(d => d.ServiceType == typeof(IApplicationErrorHandler));
                services.AddSingleton<IApplicationErrorHandler>(sp =>
                {
                    var h = (IApplicationErrorHandler)handler.ImplementationFactory!(sp);
                    // Each exit code the handler would report is enqueued into ExitCodes.
                    h.HandleError = ExitCodes.Enqueue;
                    return h;
                });
            });
        });
        // WebApplicationFactory starts its host lazily; reading Server starts the Boundary now.
        _ = Factory.Server;
        // Initialization waits up to 30 seconds for Core to see the Boundary's ready message.
        await Core.WaitForAsync(s => s.ReadySeen ? "ready" : null, TimeSpan.FromSeconds(30));
    }

    /// <summary>
    /// Polls every 50 ms until the probe returns a non-default value or the time runs out, and
    /// returns the last value. On a timeout this is default, for example false for a bool or null
    /// for a reference.
    /// </summary>
    public static async Task<T> WaitForAsync<T>(Func<T> probe, double seconds = 15)
    {
        var deadline = DateTime.UtcNow.AddSeconds(seconds);
        var value = probe();
        while (EqualityComparer<T>.Default.Equals(value, default) && DateTime.UtcNow < deadline)
        {
            await Task.Delay(50);
            value = probe();
        }
        return value;
    }

    /// <summary>
    /// xUnit's IAsyncLifetime expects a Task, so it forwards to the ValueTask disposal.
    /// </summary>
    async Task IAsyncLifetime.DisposeAsync() => await DisposeAsync();

    /// <summary>
    /// The Boundary is disposed before the core server. The null checks allow disposing a fixture
    /// whose initialization stopped partway.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (Factory != null) await Factory.DisposeAsync();
        if (CoreServerApp != null) await CoreServerApp.DisposeAsync();
    }

    private sealed class CaptureLoggerProvider(ConcurrentQueue<string> log) : ILoggerProvider
    {
        public ILogger CreateLogger(string categoryName) => new CaptureLogger(categoryName, log);
        public void Dispose() { }
    }

    private sealed class CaptureLogger(string category, ConcurrentQueue<string> log) : ILogger
    {
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;
        /// <summary>
        /// Entries below Information are skipped, so Log holds only Information, Warning, Error and
        /// Critical lines.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Information;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // Each entry is stored as "category: message", which is why tests match on type full
            // names with StartsWith.
            if (IsEnabled(logLevel)) log.Enqueue(category + ": " + formatter(state, exception));
        }
    }
}
