/*
 * Tests the /checkin WebSocket session life cycle and its keep-alive timeouts, with PlayedDevice
 * acting as the device. A test first calls PlayedDevice.RegisterAsync, which inserts a device row
 * and creates a session through IDeviceSessionRegistry. It then connects to /checkin and sends a
 * CheckIn frame carrying that session's DeviceId; after that the first frame from the server is
 * "pingu", which the device answers with "pongo". Assertions read the session object, the registry
 * and CoreServerState. KeepAliveFixture runs a separate boundary with 2-second timeouts, so expiry
 * can be seen within a few seconds.
 */
using System.Net;
using System.Net.WebSockets;
using System.Text;
using CoreServer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services;
using Minotor.Boundary.WG;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace Minotor.Boundary.Tests;

[Collection(BoundaryCollection.Name)]
public class SessionTests
{
    private readonly BoundaryFixture _fixture;

    public SessionTests(BoundaryFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// Resolved from the fixture's service provider on each use. This is the same provider
    /// RegisterAsync creates sessions in.
    /// </summary>
    private IDeviceSessionRegistry Registry => _fixture.Services.GetRequiredService<IDeviceSessionRegistry>();

    [Fact]
    public async Task CheckIn_AttachesTheSocketAndStartsTheKeepAlive()
    {
        // did is the long_id RegisterAsync inserted, and the session resolved it from that row.
        var (session, did) = await PlayedDevice.RegisterAsync(_fixture.Services, _fixture.Core, DeviceType.v700);
        Assert.Equal(did, session.Did);

        // The check-in advertises availableForCheckout and two capabilities. The session takes
        // these over, keeping the capabilities in the order sent.
        await using var device = await PlayedDevice.CheckInAsync(_fixture.Factory, session.DeviceId, availableForCheckout: true);

        Assert.Equal("pingu", await device.ReceiveAsync());
        await device.SendAsync("pongo");
        Assert.NotNull(session.WebSocketSession);
        Assert.True(session.AvailableForCheckout);
        Assert.Equal(new[] { SessionCapability.StateCaptureRequests, SessionCapability.RatfRequests }, session.SessionCapabilities);
        // The registry returns this same session instance when looked up by serial.
        Assert.Same(session, Registry.GetDeviceSessionBySerialNumber(session.Device.SerialNumber));
    }

    [Fact]
    public async Task DebugCommands_SendTheCommandFrameToTheDevice()
    {
        var (session, did) = await PlayedDevice.RegisterAsync(_fixture.Services, _fixture.Core, DeviceType.v700);
        await using var device = await PlayedDevice.CheckInAsync(_fixture.Factory, session.DeviceId);
        Assert.Equal("pingu", await device.ReceiveAsync());
        // A plain HTTP client on the same test server, separate from the device's socket.
        var http = _fixture.Factory.CreateClient();

        // Each command frame is read right after its request, so the two frames cannot be
        // confused. ReceiveCommandAsync answers any keep-alive that arrives in between.
        var stateCapture = await http.GetAsync($"api/DeviceCommands/{did}/stateCapture");
        var stateCaptureFrame = await device.ReceiveCommandAsync();
        var ratf = await http.GetAsync($"api/DeviceCommands/{did}/RatfIntervals");
        var ratfFrame = await device.ReceiveCommandAsync();

        Assert.Equal(HttpStatusCode.OK, stateCapture.StatusCode);
        Assert.Equal("StateCapture", stateCaptureFrame["data"]["type"].Value<string>());
        Assert.Equal(HttpStatusCode.OK, ratf.StatusCode);
        Assert.Equal("RatfIntervals", ratfFrame["data"]["type"].Value<string>());
    }

    [Fact]
    public async Task DebugCommand_ForADeviceWithoutOpenSocket_Fails()
    {
        var (_, did) = await PlayedDevice.RegisterAsync(_fixture.Services, _fixture.Core, DeviceType.v700);

        // Called on the raw client rather than through a helper with a status check, since the
        // expected answer is 500.
        var response = await _fixture.Factory.CreateClient().GetAsync($"api/DeviceCommands/{did}/stateCapture");

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
    }

    [Fact]
    public async Task DeviceReply_IsRoutedToThePendingCommandOfItsSession()
    {
        var (session, did) = await PlayedDevice.RegisterAsync(_fixture.Services, _fixture.Core, DeviceType.v700);
        await using var device = await PlayedDevice.CheckInAsync(_fixture.Factory, session.DeviceId);

        // QueueCommand returns the id under which the Core server later records the device's
        // answer.
        var id = _fixture.Core.QueueCommand(new System.Text.Json.Nodes.JsonObject { ["type"] = "GET_RATF_INTERVALS", ["did"] = did });
        var command = await device.ReceiveCommandAsync();
        Assert.Equal("RatfIntervals", command["data"]["type"].Value<string>());
        // Taken in order: a second check-in is ignored, a reply under another session id is refused,
        // and only the last reply answers the command.
        await device.SendAsync($"{{\"type\":\"CheckIn\",\"deviceId\":\"{session.DeviceId}\"}}");
        // This first reply names a new random id instead of the session's, and carries a 2023
        // interval.
        await device.SendAsync(PlayedDevice.RatfIntervalsReply(Guid.NewGuid(), "2023-01-01T00:00:00Z"));
        await device.SendAsync(PlayedDevice.RatfIntervalsReply(session.DeviceId, "2024-01-01T00:00:00Z"));

        // Polls the Core server state for up to 10 s until a response appears under id.
        var response = await _fixture.Core.WaitForAsync(s => s.CommandResponses.GetValueOrDefault(id), TimeSpan.FromSeconds(10));
        Assert.NotNull(response);
        Assert.True(response["success"].GetValue<bool>());
        // 1704067200000 ms is 2024-01-01T00:00:00Z, and 1704067260000 is one minute later, the end
        // RatfIntervalsReply adds. The answer therefore came from the reply with the right session
        // id, not the 2023 one.
        Assert.Equal(1704067200000, response["ratf"]["intervals"][0][0].GetValue<long>());
        Assert.Equal(1704067260000, response["ratf"]["intervals"][0][1].GetValue<long>());
        // Neither the repeated check-in nor the refused reply detached the socket.
        Assert.NotNull(session.WebSocketSession);
    }

    [Fact]
    public async Task ClosingTheSocket_EndsAndUnregistersTheSession()
    {
        var (session, _) = await PlayedDevice.RegisterAsync(_fixture.Services, _fixture.Core, DeviceType.v700);
        var serial = session.Device.SerialNumber;
        await using var device = await PlayedDevice.CheckInAsync(_fixture.Factory, session.DeviceId);
        Assert.Equal("pingu", await device.ReceiveAsync());

        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        // Only the output side is closed, sending a close frame as a device leaving would.
        await device.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", timeout.Token);

        // Removal is polled for up to 10 s, both from the registry and from the Core server's
        // registered devices.
        Assert.True(await PlayedDevice.WaitUntilAsync(() => !Registry.HasDeviceSession(serial)));
        Assert.Null(session.WebSocketSession);
        Assert.True(await PlayedDevice.WaitUntilAsync(() => !_fixture.Core.RegisteredDevices.ContainsKey(serial)));
    }

    [Theory]
    [InlineData("{\"type\":\"CheckIn\",\"deviceId\":\"" + "00000000-0000-0000-0000-00000000abcd" + "\"}")] // unknown device
    [InlineData("{\"type\":\"RatfIntervals\",\"deviceId\":\"{id}\"}")] // not a check-in
    [InlineData("pongo")] // not a message
    public async Task FailedCheckIn_EndsTheSocketAndLeavesTheSessionUnattached(string checkIn)
    {
        var (session, _) = await PlayedDevice.RegisterAsync(_fixture.Services, _fixture.Core, DeviceType.v700);
        // Connects without checking in, so the frame sent next is the first one the server sees.
        await using var device = await PlayedDevice.ConnectAsync(_fixture.Factory);

        // "{id}" is replaced by the session's DeviceId, so only the second case names a real
        // session.
        await device.SendAsync(checkIn.Replace("{id}", session.DeviceId.ToString()));

        // Each of the three frames ends the socket: ReceiveAsync returns null on a close frame or
        // a socket error. The session stays in the registry with no socket attached.
        Assert.Null(await device.ReceiveAsync());
        Assert.Null(session.WebSocketSession);
        Assert.Same(session, Registry.GetDeviceSessionBySerialNumber(session.Device.SerialNumber));
    }

    [Fact]
    public async Task RegisteringAgain_EndsTheOldSocketAndKeepsTheNewSession()
    {
        var (old, _) = await PlayedDevice.RegisterAsync(_fixture.Services, _fixture.Core, DeviceType.v700);
        var serial = old.Device.SerialNumber;
        await using var oldDevice = await PlayedDevice.CheckInAsync(_fixture.Factory, old.DeviceId);
        Assert.Equal("pingu", await oldDevice.ReceiveAsync());

        // A second CreateAsync for the same serial replaces the session. The old device's next
        // read then returns null because its socket was ended.
        var replacement = await Registry.CreateAsync(new Domain.WG.Device(serial) { DeviceType = DeviceType.v700 });

        Assert.Null(await oldDevice.ReceiveAsync());
        Assert.Same(replacement, Registry.GetDeviceSessionBySerialNumber(serial));
        // The Core server still lists the serial after the replacement, and the new session
        // accepts its own check-in.
        Assert.True(_fixture.Core.RegisteredDevices.ContainsKey(serial));
        await using var newDevice = await PlayedDevice.CheckInAsync(_fixture.Factory, replacement.DeviceId);
        Assert.Equal("pingu", await newDevice.ReceiveAsync());
    }

    [Fact]
    public async Task Registration_OfADeviceTheGridDoesNotKnow_CreatesNoSession()
    {
        // No device row is inserted for this serial, so CreateAsync throws DeviceSessionException
        // and leaves no session behind.
        var serial = "SESS-" + Guid.NewGuid().ToString("N");

        await Assert.ThrowsAsync<DeviceSessionException>(() => Registry.CreateAsync(new Domain.WG.Device(serial) { DeviceType = DeviceType.v700 }));

        Assert.False(Registry.HasDeviceSession(serial));
    }
}

/// <summary>
/// Boundary with short keep-alive timeouts for vehicles and devices available for checkout.
/// </summary>
public class KeepAliveFixture : BoundaryFixture
{
    /// <summary>
    /// Vehicle and checkout timeouts are 2 s and the default is 60 s. The tests wait 3.5 s, past
    /// the short timeouts and well inside the default.
    /// </summary>
    protected override void Configure(IWebHostBuilder builder)
    {
        builder.UseSetting("EMAPI:KeepAliveTimeoutVehicle", "2");
        builder.UseSetting("EMAPI:KeepAliveTimeoutCheckout", "2");
        builder.UseSetting("EMAPI:KeepAliveTimeoutDefault", "60");
    }
}

[CollectionDefinition(Name)]
public class KeepAliveCollection : ICollectionFixture<KeepAliveFixture>
{
    public const string Name = "Boundary keep-alive";
}

[Collection(KeepAliveCollection.Name)]
public class KeepAliveSessionTests
{
    private readonly KeepAliveFixture _fixture;

    public KeepAliveSessionTests(KeepAliveFixture fixture)
    {
        _fixture = fixture;
    }

    [Theory]
    [InlineData(DeviceType.m500, false, true)] // vehicle timeout
    [InlineData(DeviceType.v700, true, true)] // checkout timeout
    [InlineData(DeviceType.v700, false, false)] // default timeout
    public async Task MissedKeepAlive_EndsTheSessionAfterTheTimeoutOfItsDeviceType(DeviceType type, bool availableForCheckout, bool ends)
    {
        var (session, _) = await PlayedDevice.RegisterAsync(_fixture.Services, _fixture.Core, type);
        var serial = session.Device.SerialNumber;
        await using var device = await PlayedDevice.CheckInAsync(_fixture.Factory, session.DeviceId, availableForCheckout);
        // The device reads the first "pingu" but never answers it before the wait.
        Assert.Equal("pingu", await device.ReceiveAsync());

        await Task.Delay(TimeSpan.FromSeconds(3.5));

        var registry = _fixture.Services.GetRequiredService<IDeviceSessionRegistry>();
        // When the session should survive, WaitUntilAsync runs its full 10 s and returns false, so
        // that case takes about 13.5 s.
        Assert.Equal(ends, await PlayedDevice.WaitUntilAsync(() => !registry.HasDeviceSession(serial)));
        Assert.Equal(ends, session.WebSocketSession == null);
        if (ends)
            Assert.True(await PlayedDevice.WaitUntilAsync(() => !_fixture.Core.RegisteredDevices.ContainsKey(serial)));
    }

    [Fact]
    public async Task AnsweredKeepAlive_KeepsTheSessionPastTheTimeout()
    {
        var (session, _) = await PlayedDevice.RegisterAsync(_fixture.Services, _fixture.Core, DeviceType.m500);
        await using var device = await PlayedDevice.CheckInAsync(_fixture.Factory, session.DeviceId);
        Assert.Equal("pingu", await device.ReceiveAsync());

        // One "pongo" is sent before the wait. With the 2 s timeout that applies to m500, the
        // session is still attached 3.5 s later.
        await device.SendAsync("pongo");
        await Task.Delay(TimeSpan.FromSeconds(3.5));

        Assert.NotNull(session.WebSocketSession);
        Assert.True(_fixture.Services.GetRequiredService<IDeviceSessionRegistry>().HasDeviceSession(session.Device.SerialNumber));
    }
}

/// <summary>
/// A WG device played by the test: its `device` row, its session and its /checkin socket.
/// </summary>
public sealed class PlayedDevice : IAsyncDisposable
{
    /// <summary>
    /// Init-only; set once by ConnectAsync's object initializer.
    /// </summary>
    public WebSocket Socket { get; private init; }

    /// <summary>
    /// Inserts a `device` row (the grid stand-in's Did source) and creates the session as registration does.
    /// </summary>
    public static async Task<(DeviceSession Session, string Did)> RegisterAsync(IServiceProvider services, CoreServerState core, DeviceType type)
    {
        // "SESS-" plus 32 hex digits gives a serial unique per call. The Did is "D" plus a fresh
        // GUID.
        var serial = "SESS-" + Guid.NewGuid().ToString("N");
        var did = "D" + Guid.NewGuid().ToString("N");
        // The row is written before CreateAsync, which resolves the session's Did from it.
        await using (var connection = new NpgsqlConnection(core.DatabaseConnectionString))
        {
            await connection.OpenAsync();
            await using var insert = new NpgsqlCommand("INSERT INTO device (long_id, serial_number, deleted, device_type, firmware_auto_upgrade_enabled, assignment_state, version) " +
                                                       "VALUES (@did, @serial, 0, 17, false, 0, 1)", connection);
            insert.Parameters.AddWithValue("did", did);
            insert.Parameters.AddWithValue("serial", serial);
            await insert.ExecuteNonQueryAsync();
        }
        var registry = services.GetRequiredService<IDeviceSessionRegistry>();
        // Each device gets a random AgencyId.
        var session = await registry.CreateAsync(new Domain.WG.Device(serial) { DeviceType = type, AgencyId = Guid.NewGuid() });
        return (session, did);
    }

    public static async Task<PlayedDevice> ConnectAsync(WebApplicationFactory<Program> factory)
    {
        // Same host and port as the test server, with scheme ws and path "checkin". The client
        // talks to the in-memory TestServer, not a network socket.
        var uri = new UriBuilder(factory.Server.BaseAddress) { Scheme = "ws", Path = "checkin" }.Uri;
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        return new PlayedDevice { Socket = await factory.Server.CreateWebSocketClient().ConnectAsync(uri, timeout.Token) };
    }

    public static async Task<PlayedDevice> CheckInAsync(WebApplicationFactory<Program> factory, Guid deviceId, bool availableForCheckout = false)
    {
        var device = await ConnectAsync(factory);
        // Doubled braces in the interpolated string give literal braces, and the flag is written
        // as lowercase true or false. Example:
        // {"type":"CheckIn","deviceId":"…","availableForCheckout":false,"sessionCapabilities":["StateCaptureRequests","RatfRequests"]}.
        await device.SendAsync($"{{\"type\":\"CheckIn\",\"deviceId\":\"{deviceId}\",\"availableForCheckout\":{(availableForCheckout ? "true" : "false")}," +
                               "\"sessionCapabilities\":[\"StateCaptureRequests\",\"RatfRequests\"]}");
        return device;
    }

    public static string RatfIntervalsReply(Guid deviceId, string start) =>
        $"{{\"type\":\"RatfIntervals\",\"deviceId\":\"{deviceId}\",\"data\":{{\"intervals\":[[\"{start}\",\"{DateTime.Parse(start).ToUniversalTime().AddMinutes(1):yyyy-MM-ddTHH:mm:ssZ}\"]]}}}}";

    public async Task SendAsync(string text)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        // Sent as one complete text frame. The 5 s token cancels a send that does not finish.
        await Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, timeout.Token);
    }

    /// <summary>
    /// The next frame as text; null when the server ended the socket.
    /// </summary>
    public async Task<string> ReceiveAsync()
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        // A message may arrive in several fragments of up to 8 KB each. They are appended until
        // EndOfMessage.
        var buffer = new byte[8192];
        var data = new List<byte>();
        try
        {
            WebSocketReceiveResult result;
            do
            {
                result = await Socket.ReceiveAsync(buffer, timeout.Token);
                // A close frame ends reading at once and yields null, even if fragments were
                // already collected.
                if (result.MessageType == WebSocketMessageType.Close)
                    return null;
                data.AddRange(buffer.Take(result.Count));
            } while (!result.EndOfMessage);
        }
        catch (Exception e) when (e is WebSocketException or IOException)
        {
            return null;
        }
        return Encoding.UTF8.GetString(data.ToArray());
    }

    /// <summary>
    /// The next command frame, answering keep-alives on the way.
    /// </summary>
    public async Task<JObject> ReceiveCommandAsync()
    {
        while (true)
        {
            var frame = await ReceiveAsync();
            // A null frame, meaning the socket ended, fails here.
            Assert.NotNull(frame);
            // Every frame other than "pingu" is parsed as a JSON command. A keep-alive is answered
            // and the loop reads again.
            if (frame != "pingu")
                return JObject.Parse(frame);
            await SendAsync("pongo");
        }
    }

    public static async Task<bool> WaitUntilAsync(Func<bool> condition)
    {
        // Polls every 50 ms for up to 10 s, then checks once more after the deadline, so a
        // condition that turned true during the last sleep still counts.
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!condition() && DateTime.UtcNow < deadline)
            await Task.Delay(50);
        return condition();
    }

    /// <summary>
    /// Ends the socket with a close frame, as a device leaving cleanly does.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            // Only an open socket gets a close frame; a socket the server already ended is just
            // disposed.
            if (Socket.State == WebSocketState.Open)
                await Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "done", timeout.Token);
        }
        catch (Exception e) when (e is WebSocketException or IOException or OperationCanceledException)
        {
        }
        // Reached even when closing failed, because those errors are swallowed above.
        Socket.Dispose();
    }
}
