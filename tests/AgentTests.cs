using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using Microsoft.Extensions.DependencyInjection;
using Minotor.Boundary.Agent;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.WG;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Minotor.Boundary.Tests;

[Collection(BoundaryCollection.Name)]
public class AgentTests
{
    /// <summary>
    /// Upper bound for every wait in these tests. WaitForAsync returns default (null or false) once
    /// it passes, and the asserts that follow then fail.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    private readonly BoundaryFixture _fixture;

    public AgentTests(BoundaryFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task CheckedInDevice_IsConnected_GetsTheStateCapture_AndIsDisconnectedAfterClose()
    {
        var core = _fixture.Core;
        await using var device = await AgentDevice.ConnectAsync(_fixture);

        // ConnectAsync returns only after the device shows CONNECTED, so by now the Boundary has
        // logged in, registered as boundary-service-core and polled at least one feed past its
        // start.
        Assert.True(core.LoginCount > 0);
        Assert.Contains(core.Registrations, r => (string)r["agentId"] == "boundary-service-core");
        Assert.Contains(core.Feeds.Values, polled => polled > 0);
        // DeviceStatuses holds every field ever posted for the did, with the latest value winning
        // per top-level field, so type and hardware from earlier posts are still present.
        var connected = core.DeviceStatuses[device.Did];
        Assert.Equal("v700", (string)connected["type"]);
        Assert.Equal("WG-v700", (string)connected["hardware"]["hardwareRevision"]);
        Assert.Equal(device.Serial, (string)connected["hardware"]["serial"]);

        // QueueCommand gives the command the next free id, and the response is stored under that
        // id in CommandResponses. The Boundary takes the command on its next feed poll and sends
        // the device a StateCapture frame.
        var id = core.QueueCommand(new JsonObject { ["type"] = "GET_STATE_CAPTURE", ["did"] = device.Did });
        Assert.Equal("StateCapture", (string)(await device.NextCommandAsync("StateCapture"))["data"]["type"]);
        // The test device never answers the StateCapture frame, yet the response is expected to
        // report success.
        Assert.True((bool)(await ResponseAsync(id))["success"]);

        await device.CloseAsync();
        // The probe gives null until the merged status reads DISCONNECTED, so WaitForAsync
        // re-polls every 50 ms for up to Wait after the device side closes its socket.
        Assert.Equal("DISCONNECTED", await core.WaitForAsync(
            s => (string)s.DeviceStatuses[device.Did]["status"] == "DISCONNECTED" ? "DISCONNECTED" : null, Wait));
    }

    [Fact]
    public async Task Assign_SendsCheckOutWithTheDevicesOperatorFromTheDatabase()
    {
        var officerUuid = Guid.NewGuid();
        // Adds a user whose display name 'Jane Doe' should come out as firstName Jane and lastName
        // Doe in CheckOut. The username is made unique from the uuid, and RETURNING id yields the
        // long that becomes the device row's assigned_operator_id.
        var operatorId = (long)await ScalarAsync(
            "INSERT INTO pss_user (username, type, display_name, state, uuid, version) VALUES (@u, 0, 'Jane Doe', 0, @uuid, 0) RETURNING id",
            ("u", "agent-" + officerUuid.ToString("N")), ("uuid", officerUuid));
        await using var device = await AgentDevice.ConnectAsync(_fixture, operatorId);

        // The ASSIGN command names no officer: the officer in CheckOut must come from the device's
        // operator row in the database.
        var id = _fixture.Core.QueueCommand(new JsonObject { ["type"] = "ASSIGN", ["did"] = device.Did });

        var checkOut = (await device.NextCommandAsync("CheckOut"))["data"];
        Assert.Equal(device.DeviceId, (Guid)checkOut["deviceId"]);
        Assert.Equal(officerUuid, (Guid)checkOut["officerId"]);
        Assert.Equal("Jane", (string)checkOut["officer"]["firstName"]);
        Assert.Equal("Doe", (string)checkOut["officer"]["lastName"]);
        Assert.True((bool)(await ResponseAsync(id))["success"]);
    }

    [Fact]
    public async Task WebRtcInitiate_SendsLiveStreamingInitiate_AndAnswersWithTheDevicesSdpOffer()
    {
        await using var device = await AgentDevice.ConnectAsync(_fixture);

        // webRtc.cameraName becomes the camera field of the LiveStreamingInitiate frame.
        var id = _fixture.Core.QueueCommand(new JsonObject
        {
            ["type"] = "WEB_RTC_INITIATE", ["did"] = device.Did, ["webRtc"] = new JsonObject { ["cameraName"] = "front" },
        });
        Assert.Equal("front", (string)(await device.NextCommandAsync("LiveStreamingInitiate"))["data"]["camera"]);
        // The device answers with an SDP offer for the same camera. The response waits for it and
        // returns the offer text under webRtc.sdpOffer.
        await device.SendAsync(new JObject
        {
            ["type"] = "LiveStreamingSdpOffer", ["deviceId"] = device.DeviceId,
            ["data"] = new JObject { ["camera"] = "front", ["sdpOffer"] = "v=0 offer" },
        });

        var response = await ResponseAsync(id);
        Assert.True((bool)response["success"]);
        Assert.Equal("v=0 offer", (string)response["webRtc"]["sdpOffer"]);
    }

    [Fact]
    public async Task WebRtcInitiate_WithoutCameraName_FailsWithoutReachingTheDevice()
    {
        await using var device = await AgentDevice.ConnectAsync(_fixture);

        // Without webRtc.cameraName the command should fail with errorSendCommandToDevice.
        // Received holds every frame the device got, including ones NextCommandAsync never
        // consumed, so it shows that no LiveStreamingInitiate was sent.
        var id = _fixture.Core.QueueCommand(new JsonObject { ["type"] = "WEB_RTC_INITIATE", ["did"] = device.Did });

        var response = await ResponseAsync(id);
        Assert.False((bool)response["success"]);
        Assert.Equal("errorSendCommandToDevice", (string)response["error"]["errorKey"]);
        Assert.DoesNotContain(device.Received, f => (string)f["data"]?["type"] == "LiveStreamingInitiate");
    }

    [Fact]
    public async Task RatfCommands_ReachTheDevice_AndAnswerWithItsReplies()
    {
        await using var device = await AgentDevice.ConnectAsync(_fixture);

        var intervalsId = _fixture.Core.QueueCommand(new JsonObject { ["type"] = "GET_RATF_INTERVALS", ["did"] = device.Did });
        await device.NextCommandAsync("RatfIntervals");
        // The device replies with ISO-8601 intervals, and the response carries them as epoch
        // milliseconds. 2024-01-01T00:00:00Z is 1704067200000, and one minute later is
        // 1704067260000.
        await device.SendAsync(new JObject
        {
            ["type"] = "RatfIntervals", ["deviceId"] = device.DeviceId,
            ["data"] = new JObject { ["intervals"] = JArray.Parse("[[\"2024-01-01T00:00:00Z\", \"2024-01-01T00:01:00Z\"]]") },
        });
        var intervals = await ResponseAsync(intervalsId);
        Assert.Equal(new[] { 1704067200000L, 1704067260000L }, intervals["ratf"]["intervals"][0].AsArray().Select(t => (long)t));

        // RATF_CREATE takes start and end as epoch milliseconds, here the same one-minute span.
        // The device's reply with status Success and reid REID-1 should surface as ratf.reid in
        // the response.
        var createId = _fixture.Core.QueueCommand(new JsonObject
        {
            ["type"] = "RATF_CREATE", ["did"] = device.Did,
            ["ratfCreate"] = new JsonObject { ["start"] = 1704067200000L, ["end"] = 1704067260000L },
        });
        await device.NextCommandAsync("RatfCreate");
        await device.SendAsync(new JObject
        {
            ["type"] = "RatfCreate", ["deviceId"] = device.DeviceId,
            ["data"] = new JObject { ["status"] = "Success", ["reid"] = "REID-1" },
        });
        Assert.Equal("REID-1", (string)(await ResponseAsync(createId))["ratf"]["reid"]);
    }

    [Fact]
    public async Task RemoteRecordingStart_SendsTheStartAction_AndAnswersSuccess()
    {
        await using var device = await AgentDevice.ConnectAsync(_fixture);

        // REC_CTL_START should reach the device as a RemoteRecording frame with action Start.
        var id = _fixture.Core.QueueCommand(new JsonObject { ["type"] = "REC_CTL_START", ["did"] = device.Did });

        Assert.Equal("Start", (string)(await device.NextCommandAsync("RemoteRecording"))["data"]["action"]);
        Assert.True((bool)(await ResponseAsync(id))["success"]);
    }

    [Fact]
    public async Task Commands_ForADidWithoutSession_AnswerNoDeviceConnection_AndAnUnsupportedTypeDoesNotStopTheBatch()
    {
        var core = _fixture.Core;
        // A fresh did that has never checked in, so the Boundary has no session for it.
        var did = "no-session-" + Guid.NewGuid().ToString("N");

        // Queued back to back, so a poll takes both together unless it runs between the two calls.
        // The UPLOAD command fails with errorProcessAgentCommand, and the capture still gets its
        // own errorNoDeviceConnection answer.
        var unsupported = core.QueueCommand(new JsonObject { ["type"] = "UPLOAD", ["did"] = did });
        var capture = core.QueueCommand(new JsonObject { ["type"] = "GET_STATE_CAPTURE", ["did"] = did });

        var error = (await ResponseAsync(capture))["error"];
        Assert.Equal("errorNoDeviceConnection", (string)error["errorKey"]);
        Assert.Equal("errorProcessAgentCommand", (string)(await ResponseAsync(unsupported))["error"]["errorKey"]);
    }

    [Fact]
    public async Task DeviceStatus_BatteryFollowsTheDock_AndAnUnchangedReportIsNotPostedAgain()
    {
        var core = _fixture.Core;
        var manager = _fixture.Services.GetRequiredService<IAgentStatusManager>();
        // Checks in with availableForCheckout true; the asserts below expect this docked device to
        // report charging.
        await using var docked = await AgentDevice.ConnectAsync(_fixture, availableForCheckout: true);
        // This registration is built directly, with no session, database row or check-in, and
        // stands for a device off the dock.
        var undocked = new DeviceRegistration(new Device("AGU-" + Guid.NewGuid().ToString("N")[..12]), "did-" + Guid.NewGuid().ToString("N"));
        // The first argument shows up as videosAwaitingUploadCount (2) in the posted status.
        var uploads = new PushUploadStatusModel(2, 2048);

        // The last argument, 40, is posted as batteryStatus.percentage for the undocked device.
        manager.UpdateDeviceStatus(docked.Registration, uploads, false, 40);
        manager.UpdateDeviceStatus(undocked, uploads, false, 40);

        var dockedBattery = await BatteryAsync(docked.Did);
        // A docked device reports chargerStatus charging with no powerStatus. The undocked one
        // reports charger unknown, power battery and its percentage.
        Assert.Equal("charging", (string)dockedBattery["chargerStatus"]);
        Assert.Null(dockedBattery["powerStatus"]);
        var undockedBattery = await BatteryAsync(undocked.Did);
        Assert.Equal("unknown", (string)undockedBattery["chargerStatus"]);
        Assert.Equal("battery", (string)undockedBattery["powerStatus"]);
        Assert.Equal(40, (int)undockedBattery["percentage"]);
        Assert.Equal(2, (int)core.DeviceStatuses[undocked.Did]["pushUploadStatus"]["videosAwaitingUploadCount"]);

        var posts = core.Statuses.Count;
        manager.UpdateDeviceStatus(undocked, uploads, false, 40);
        await Task.Delay(500);
        Assert.Equal(posts, core.Statuses.Count);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task StatusPost_ThatFails_RegistersAgain_AndLaterStatusesArePosted(bool connectionDropped)
    {
        var core = _fixture.Core;
        var manager = _fixture.Services.GetRequiredService<IAgentStatusManager>();
        var device = new DeviceRegistration(new Device("AGF-" + Guid.NewGuid().ToString("N")[..12]), "did-" + Guid.NewGuid().ToString("N"));
        // Waits until a feed has been polled, so the Boundary's first registration is done before
        // the subscription count is taken.
        await core.WaitForAsync(s => s.Feeds.Values.Any(polled => polled > 0), Wait);
        var subscriptions = core.Subscriptions.Count;
        if (connectionDropped) core.StatusAbortsToInject = 1;
        else core.StatusFailuresToInject = 1;

        // This post hits the injected failure. The Boundary is expected to register and subscribe
        // again, which raises Subscriptions past its count.
        manager.UpdateDeviceStatus(device, new PushUploadStatusModel(1, 100), false, 30);
        Assert.True(await core.WaitForAsync(s => s.Subscriptions.Count > subscriptions, Wait), "no new registration and feed");
        manager.UpdateDeviceStatus(device, new PushUploadStatusModel(1, 100), false, 31);

        // The first batteryStatus seen for this did is expected to come from the second post,
        // percentage 31. The int? cast gives null when the wait times out.
        Assert.Equal(31, (int?)(await BatteryAsync(device.Did))?["percentage"]);
    }

    private Task<JsonNode> BatteryAsync(string did) =>
        _fixture.Core.WaitForAsync(s => s.DeviceStatuses.TryGetValue(did, out var d) ? d["batteryStatus"] : null, Wait);

    private async Task<JsonNode> ResponseAsync(int id)
    {
        // Gives null once Wait passes with no response under this id, and the assert turns that
        // into a failure that names the command.
        var response = await _fixture.Core.WaitForAsync(s => s.CommandResponses.TryGetValue(id, out var r) ? r : null, Wait);
        Assert.True(response != null, $"no response to command {id}");
        return response;
    }

    private Task<object> ScalarAsync(string sql, params (string Name, object Value)[] parameters) =>
        BoundaryFixture.ScalarAsync(sql, parameters);
}

/// <summary>A WG device played by the test: its database row, its registration and its /checkin socket.</summary>
internal sealed class AgentDevice : IAsyncDisposable
{
    /// <summary>
    /// Every JSON frame the device receives is written here, and NextCommandAsync reads from it.
    /// The channel is unbounded, so the reader never waits on the test.
    /// </summary>
    private readonly Channel<JObject> _commands = Channel.CreateUnbounded<JObject>();
    /// <summary>
    /// A WebSocket allows one send at a time. The reader's pong replies and the test's own sends go
    /// through this lock.
    /// </summary>
    private readonly SemaphoreSlim _sendLock = new(1, 1);
    private WebSocket _socket;
    private Task _reader;

    public string Serial { get; } = "AG-" + Guid.NewGuid().ToString("N")[..12];
    public string Did { get; } = "did-" + Guid.NewGuid().ToString("N");
    public DeviceRegistration Registration { get; private set; }
    public Guid DeviceId => Registration.DeviceId;
    public List<JObject> Received { get; } = new();

    public static async Task<AgentDevice> ConnectAsync(BoundaryFixture fixture, long? operatorId = null, bool availableForCheckout = false)
    {
        var device = new AgentDevice();
        await BoundaryFixture.ScalarAsync("INSERT INTO device (long_id, serial_number, deleted, device_type, firmware_auto_upgrade_enabled, "
            + "assignment_state, assigned_operator_id, version) VALUES (@did, @sn, 0, 17, false, 0, @op, 0)",
            ("did", device.Did), ("sn", device.Serial), ("op", (object)operatorId ?? DBNull.Value));
        // The session's DeviceRegistration supplies the DeviceId that the device must quote in
        // CheckIn and in every later frame.
        var session = await fixture.Services.GetRequiredService<IDeviceSessionRegistry>()
            .CreateAsync(new Device(device.Serial) { DeviceType = DeviceType.v700 });
        device.Registration = session.DeviceRegistration;

        // Targets /checkin on the in-memory test server, and CreateWebSocketClient connects
        // through that server without a network socket.
        var uri = new UriBuilder(fixture.Factory.Server.BaseAddress) { Scheme = "ws", Path = "/checkin" }.Uri;
        device._socket = await fixture.Factory.Server.CreateWebSocketClient().ConnectAsync(uri, CancellationToken.None);
        // The reader starts before CheckIn, so any ping or command sent in answer is already being
        // consumed.
        device._reader = device.ReadAsync();
        await device.SendAsync(new JObject
        {
            ["type"] = "CheckIn", ["deviceId"] = device.DeviceId, ["availableForCheckout"] = availableForCheckout,
            ["sessionCapabilities"] = new JArray("StateCaptureRequests", "Checkout", "RemoteRecording", "RatfRequests", "VmexStreaming"),
        });
        // Gives false if CONNECTED does not appear within ten seconds, and the assert turns that
        // into a failure.
        var connected = await fixture.Core.WaitForAsync(
            s => s.DeviceStatuses.TryGetValue(device.Did, out var d) && (string)d["status"] == "CONNECTED", TimeSpan.FromSeconds(10));
        Assert.True(connected, "the checked-in device was not reported CONNECTED");
        return device;
    }

    /// <summary>
    /// Sends the message as compact JSON in one text frame.
    /// </summary>
    public Task SendAsync(JObject message) => SendTextAsync(message.ToString(Newtonsoft.Json.Formatting.None));

    /// <summary>The next command frame whose data.type is the given one.</summary>
    public async Task<JObject> NextCommandAsync(string type)
    {
        // Frames of other types are read and dropped. After ten seconds ReadAsync throws
        // OperationCanceledException, and once the reader has completed the channel and it is
        // empty, it throws ChannelClosedException.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        while (true)
        {
            var frame = await _commands.Reader.ReadAsync(timeout.Token);
            if ((string)frame["data"]?["type"] == type) return frame;
        }
    }

    public async Task CloseAsync()
    {
        // Sends a close frame only from the Open state, then waits up to five seconds for the
        // reader to see the server's close. ContinueWith swallows a timeout or fault, so
        // CloseAsync does not throw for them.
        if (_socket.State == WebSocketState.Open)
            await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "device leaves", CancellationToken.None);
        await _reader.WaitAsync(TimeSpan.FromSeconds(5)).ContinueWith(_ => { });
    }

    public async ValueTask DisposeAsync()
    {
        if (_socket == null) return;
        await CloseAsync();
        // Abort after the graceful close ends the socket whatever state that close left it in.
        _socket.Abort();
        _socket.Dispose();
    }

    private async Task SendTextAsync(string text)
    {
        await _sendLock.WaitAsync();
        try { await _socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None); }
        finally { _sendLock.Release(); }
    }

    private async Task ReadAsync()
    {
        // Fragments are collected into one message before it is handled. The text pingu is a
        // keepalive that is answered with pongo and never queued, and any other text is parsed as
        // a JSON command.
        var buffer = new byte[16384];
        try
        {
            while (true)
            {
                using var frame = new MemoryStream();
                WebSocketReceiveResult result;
                do
                {
                    result = await _socket.ReceiveAsync(buffer, CancellationToken.None);
                    // A close message ends reading, and the finally still completes the channel.
                    if (result.MessageType == WebSocketMessageType.Close) return;
                    frame.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);
                var text = Encoding.UTF8.GetString(frame.ToArray());
                if (text == "pingu")
                {
                    await SendTextAsync("pongo");
                    continue;
                }
                var command = JObject.Parse(text);
                // Received is written under its own lock because the reader task and the test
                // thread both touch it.
                lock (Received) Received.Add(command);
                _commands.Writer.TryWrite(command);
            }
        }
        catch (Exception e) when (e is WebSocketException or ObjectDisposedException or OperationCanceledException) { }
        finally { _commands.Writer.TryComplete(); }
    }
}
