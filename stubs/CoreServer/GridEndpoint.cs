// Stand-in for the Core server, for Boundary's tests and local runs: the grid WebSocket end at /grid/comms.
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

namespace CoreServer;

/// <summary>One accepted grid socket. Frame: [1 byte N][N bytes ASCII type name][UTF-8 JSON body].</summary>
public class GridConnection
{
    private readonly SemaphoreSlim _sendLock = new(1, 1);
    private readonly CoreServerState _state;
    internal readonly TaskCompletionSource Done = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public int Id { get; }
    public WebSocket Socket { get; }

    internal GridConnection(int id, WebSocket socket, CoreServerState state)
    {
        Id = id;
        Socket = socket;
        _state = state;
    }

    public async Task SendAsync(string type, JsonNode body)
    {
        var name = Encoding.ASCII.GetBytes(type);
        var json = Encoding.UTF8.GetBytes(body?.ToJsonString() ?? "{}");
        var frame = new byte[1 + name.Length + json.Length];
        frame[0] = (byte)name.Length;
        name.CopyTo(frame, 1);
        json.CopyTo(frame, 1 + name.Length);
        await _sendLock.WaitAsync();
        try
        {
            await Socket.SendAsync(frame, WebSocketMessageType.Binary, true, CancellationToken.None);
            _state.GridMessages.Enqueue(new GridMessage(Id, "out", type, Encoding.UTF8.GetString(json), DateTime.UtcNow));
        }
        finally { _sendLock.Release(); }
    }

    public async Task CloseAsync()
    {
        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            await _sendLock.WaitAsync(timeout.Token);
            try { await Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Closed by the stand-in", timeout.Token); }
            finally { _sendLock.Release(); }
            await Done.Task.WaitAsync(timeout.Token);
        }
        catch (Exception) { }
        Socket.Abort();
        await Done.Task.WaitAsync(TimeSpan.FromSeconds(2)).ContinueWith(_ => { });
    }
}

public static class GridEndpoint
{
    public static void Map(WebApplication app) => app.Map("/grid/comms", HandleAsync);

    private static async Task HandleAsync(HttpContext context, CoreServerState state, ILogger<GridConnection> logger)
    {
        if (!context.WebSockets.IsWebSocketRequest)
        {
            context.Response.StatusCode = StatusCodes.Status400BadRequest;
            return;
        }
        var password = state.Settings.Grid.Password;
        if (!string.IsNullOrEmpty(password)
            && context.Request.Headers.Authorization.ToString() != "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("grid:" + password)))
        {
            Interlocked.Increment(ref state.GridAuthFailures);
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return;
        }

        using var socket = await context.WebSockets.AcceptWebSocketAsync();
        var connection = new GridConnection(state.NextGridId(), socket, state);
        state.GridConnections[connection.Id] = connection;
        Interlocked.Increment(ref state.GridConnectionsAccepted);
        logger.LogInformation("Grid connection {Id} opened", connection.Id);
        _ = KeepAliveAsync(connection, state.Settings.Grid.KeepAliveSeconds);
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                var frame = await ReceiveFrameAsync(socket, context.RequestAborted);
                if (frame == null) break;
                await HandleFrameAsync(state, connection, frame, logger);
            }
            if (socket.State == WebSocketState.CloseReceived)
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException or ObjectDisposedException) { }
        finally
        {
            state.GridConnections.TryRemove(connection.Id, out _);
            connection.Done.TrySetResult();
            logger.LogInformation("Grid connection {Id} closed", connection.Id);
        }
    }

    private static async Task KeepAliveAsync(GridConnection connection, double seconds)
    {
        if (seconds <= 0) return;
        try
        {
            while (!connection.Done.Task.IsCompleted)
            {
                await Task.WhenAny(connection.Done.Task, Task.Delay(TimeSpan.FromSeconds(seconds)));
                if (!connection.Done.Task.IsCompleted) await connection.SendAsync("MKEEP_ALIVE", new JsonObject());
            }
        }
        catch (Exception) { }
    }

    private static async Task<byte[]> ReceiveFrameAsync(WebSocket socket, CancellationToken token)
    {
        var buffer = new byte[8192];
        using var frame = new MemoryStream();
        while (true)
        {
            var result = await socket.ReceiveAsync(buffer, token);
            if (result.MessageType == WebSocketMessageType.Close) return null;
            frame.Write(buffer, 0, result.Count);
            if (result.EndOfMessage) return frame.ToArray();
        }
    }

    private static async Task HandleFrameAsync(CoreServerState state, GridConnection connection, byte[] frame, ILogger logger)
    {
        if (frame.Length == 0 || frame[0] == 0 || frame.Length < 1 + frame[0])
        {
            logger.LogWarning("Grid connection {Id}: malformed frame of {Length} bytes", connection.Id, frame.Length);
            return;
        }
        var type = Encoding.ASCII.GetString(frame, 1, frame[0]);
        var text = Encoding.UTF8.GetString(frame, 1 + frame[0], frame.Length - 1 - frame[0]).TrimEnd('\0');
        state.GridMessages.Enqueue(new GridMessage(connection.Id, "in", type, text, DateTime.UtcNow));
        JsonNode body;
        try { body = string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text); }
        catch (Exception e)
        {
            logger.LogWarning("Grid connection {Id}: {Type} body is not JSON: {Error}", connection.Id, type, e.Message);
            return;
        }
        var serial = body?["serialNumber"]?.ToString();

        switch (type)
        {
            case "BOUNDARY_HELLO":
                state.LastHello = body;
                Interlocked.Increment(ref state.HelloCount);
                await connection.SendAsync("BOUNDARY_ACCEPT", state.BuildAccept());
                break;
            case "BOUNDARY_READY":
                Interlocked.Increment(ref state.ReadyCount);
                break;
            case "MKEEP_ALIVE":
                break;
            case "BOUNDARY_REGISTER_DEVICE":
            case "BOUNDARY_LOOKUP_DEVICE":
                if (!state.AnswerDeviceMessages) break;
                var did = await state.LookupDidAsync(serial);
                string owner = null;
                if (serial != null) state.RegisteredDevices.TryGetValue(serial, out owner);
                if (type == "BOUNDARY_REGISTER_DEVICE" && did != null)
                    state.RegisteredDevices[serial] = body?["serviceInstanceId"]?.ToString();
                var reply = new JsonObject { ["serialNumber"] = serial };
                if (did != null) reply["did"] = did;
                if (owner != null) reply["serviceInstanceId"] = owner;
                await connection.SendAsync("BOUNDARY_DEVICE_STATUS", reply);
                break;
            case "BOUNDARY_UNREGISTER_DEVICE":
                if (serial != null) state.RegisteredDevices.TryRemove(serial, out _);
                break;
            case "BOUNDARY_ERROR":
                state.GridErrors.Enqueue(body);
                logger.LogWarning("Grid connection {Id}: BOUNDARY_ERROR {Body}", connection.Id, text);
                break;
            default:
                logger.LogWarning("Grid connection {Id}: unknown message type {Type}", connection.Id, type);
                break;
        }
    }
}
