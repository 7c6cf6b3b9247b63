// Stand-in for the Core server, for Boundary's tests and local runs: its settings and all it holds.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Npgsql;

namespace CoreServer;

public class CoreServerSettings
{
    public GridSettings Grid { get; set; } = new();
    public DatabaseSettings Database { get; set; } = new();
    public string AuthHeader { get; set; }
    public EnabledDeviceOperationsSettings EnabledDeviceOperations { get; set; } = new();
    public string VehicleAdminPasswordMD5Hash { get; set; }
    public string VehicleAdminPassword { get; set; }
    public string ParGroupKey { get; set; }
    public string FirmwareFolder { get; set; }
    public string UploadFolder { get; set; }
    public string EcmsPublicKey { get; set; }
    public int EcmsPublicKeyVersion { get; set; } = 1;
    public double FeedPollSeconds { get; set; } = 20;
}

public class GridSettings
{
    public string Password { get; set; }
    public bool AcceptSuccess { get; set; } = true;
    public double KeepAliveSeconds { get; set; }
}

public class DatabaseSettings
{
    public string Type { get; set; } = "PostgreSql";
    public string Host { get; set; } = "127.0.0.1";
    public string Port { get; set; } = "5432";
    public string Name { get; set; } = "pss";
    public string User { get; set; } = "pss";
    public string Password { get; set; }
    public string AdoConnectionString { get; set; }
    public string JdbcConnectionString { get; set; }
}

public class EnabledDeviceOperationsSettings
{
    public bool ConfigurationUpdate { get; set; }
    public bool FirmwareUpgrade { get; set; }
}

public record GridMessage(int ConnectionId, string Direction, string Type, string Body, DateTime Time);

public class PushAsset
{
    public string DeviceFile, ImportFile, Url, Path;
    public long? Size, UploadedBytes;
    public bool Uploaded;
    public JsonNode Digest;
}

public class PushRecord
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web) { IncludeFields = true };
    public string Did, FileId, AgentId;
    public JsonNode Create, Tags, Bookmarks;
    public readonly Dictionary<string, PushAsset> Assets = new();
    public bool Cancelled, Completed;
    public int CompleteCalls;

    /// <summary>Every asset uploaded, each with the size it was declared with.</summary>
    public bool AllUploaded { get { lock (this) return Assets.Count > 0 && Assets.Values.All(a => a.Uploaded && (a.Size == null || a.UploadedBytes == a.Size)); } }

    public JsonNode ToJson() { lock (this) return JsonSerializer.SerializeToNode(this, Options); }
}

/// <summary>Everything the stand-in was sent and holds; one singleton per running stand-in.</summary>
public class CoreServerState
{
    private readonly IServer _server;
    private readonly ILogger _logger;
    private readonly object _commandLock = new();
    private readonly List<JsonObject> _pendingCommands = new();
    private TaskCompletionSource _commandSignal = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private int _nextCommandId, _nextGridId, _nextFeedId;

    public CoreServerSettings Settings { get; }
    public JsonObject RfidConfig { get; }
    public string VehicleAdminPasswordMD5Hash { get; }
    public string ParGroupKey { get; }
    public string FirmwareFolder { get; }
    public string UploadFolder { get; }
    public string EcmsPublicKeyPem { get; }
    public byte[] EcmsPublicKeyDer { get; }
    public DateTime EcmsPublicKeyDate { get; }
    /// <summary>The key pair behind EcmsPublicKeyPem when the stand-in made it (null when the PEM came from settings).</summary>
    public RSA EcmsKey { get; }
    public string DatabaseConnectionString { get; }

    // Grid
    internal readonly ConcurrentDictionary<int, GridConnection> GridConnections = new();
    public int GridConnectionCount => GridConnections.Count;
    public int GridConnectionsAccepted, GridAuthFailures, HelloCount, ReadyCount;
    public bool HelloSeen => HelloCount > 0;
    public bool ReadySeen => ReadyCount > 0;
    public JsonNode LastHello;
    public readonly ConcurrentQueue<GridMessage> GridMessages = new();
    /// <summary>Serial number → serviceInstanceId of the instance that registered it.</summary>
    public readonly ConcurrentDictionary<string, string> RegisteredDevices = new();
    public readonly ConcurrentQueue<JsonNode> GridErrors = new();
    /// <summary>Set false to leave REGISTER/LOOKUP unanswered (the client times out).</summary>
    public volatile bool AnswerDeviceMessages = true;
    public string LastDatabaseError;

    // Agent API
    public int LoginCount, UnauthorizedCount;
    public readonly ConcurrentQueue<JsonNode> Registrations = new(), Subscriptions = new();
    /// <summary>Feed id → last event id polled (0 before the first poll).</summary>
    public readonly ConcurrentDictionary<string, int> Feeds = new();
    public readonly ConcurrentQueue<JsonNode> DeliveredCommands = new();
    public readonly ConcurrentQueue<JsonNode> Statuses = new();
    /// <summary>Did → every field ever posted for it, latest value winning.</summary>
    public readonly ConcurrentDictionary<string, JsonObject> DeviceStatuses = new();
    public readonly ConcurrentDictionary<int, JsonNode> CommandResponses = new();
    /// <summary>That many next status posts are answered 500.</summary>
    public int StatusFailuresToInject;
    /// <summary>That many next status posts have their connection dropped without an answer.</summary>
    public int StatusAbortsToInject;
    /// <summary>"did/fileId" → push.</summary>
    public readonly ConcurrentDictionary<string, PushRecord> Pushes = new();
    internal readonly ConcurrentDictionary<string, (PushRecord Push, PushAsset Asset)> UploadTokens = new();
    public readonly ConcurrentQueue<JsonNode> OfficerPreferences = new();
    public readonly ConcurrentQueue<JsonNode> FirmwareRequests = new();

    public CoreServerState(IConfiguration configuration, IServer server, IHostEnvironment environment, ILogger<CoreServerState> logger)
    {
        _server = server;
        _logger = logger;
        Settings = configuration.Get<CoreServerSettings>() ?? new CoreServerSettings();
        RfidConfig = ToJson(configuration.GetSection("RfidConfig")) as JsonObject ?? new JsonObject();

        VehicleAdminPasswordMD5Hash = !string.IsNullOrEmpty(Settings.VehicleAdminPasswordMD5Hash) ? Settings.VehicleAdminPasswordMD5Hash
            : Settings.VehicleAdminPassword == null ? null
            : Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Settings.VehicleAdminPassword))).ToLowerInvariant();
        ParGroupKey = string.IsNullOrEmpty(Settings.ParGroupKey) ? Guid.NewGuid().ToString() : Settings.ParGroupKey;

        var tempRoot = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"coreserver-standin-{Environment.ProcessId}-{Guid.NewGuid():N}");
        FirmwareFolder = Folder(Settings.FirmwareFolder, environment.ContentRootPath, tempRoot, "firmware");
        UploadFolder = Folder(Settings.UploadFolder, environment.ContentRootPath, tempRoot, "uploads");

        if (string.IsNullOrWhiteSpace(Settings.EcmsPublicKey))
        {
            EcmsKey = RSA.Create(2048);
            EcmsPublicKeyDer = EcmsKey.ExportSubjectPublicKeyInfo();
            EcmsPublicKeyPem = new string(PemEncoding.Write("PUBLIC KEY", EcmsPublicKeyDer));
        }
        else
        {
            EcmsPublicKeyPem = Settings.EcmsPublicKey.Trim();
            var pem = PemEncoding.Find(EcmsPublicKeyPem);
            EcmsPublicKeyDer = Convert.FromBase64String(EcmsPublicKeyPem[pem.Base64Data]);
        }
        EcmsPublicKeyDate = DateTime.UtcNow;

        var db = Settings.Database;
        var csb = string.IsNullOrWhiteSpace(db.AdoConnectionString)
            ? new NpgsqlConnectionStringBuilder { Host = db.Host, Port = int.TryParse(db.Port, out var p) ? p : 5432, Database = db.Name, Username = db.User, Password = db.Password }
            : new NpgsqlConnectionStringBuilder(db.AdoConnectionString);
        csb.Timeout = 3;
        csb.CommandTimeout = 3;
        DatabaseConnectionString = csb.ConnectionString;
    }

    /// <summary>Its own HTTP address as bound, e.g. http://127.0.0.1:41234 (null before start).</summary>
    public string BaseAddress
    {
        get
        {
            var addresses = _server.Features.Get<IServerAddressesFeature>()?.Addresses;
            var address = addresses?.FirstOrDefault(a => a.StartsWith("http://")) ?? addresses?.FirstOrDefault();
            if (address == null) return null;
            foreach (var wildcard in new[] { "://+:", "://*:", "://[::]:", "://0.0.0.0:", "://localhost:" })
                address = address.Replace(wildcard, "://127.0.0.1:");
            var uri = new Uri(address);
            return $"{uri.Scheme}://{uri.Host}:{uri.Port}";
        }
    }

    public int Port => BaseAddress == null ? 0 : new Uri(BaseAddress).Port;
    public string GridUri => BaseAddress == null ? null : "ws" + BaseAddress.Substring(4) + "/grid/comms";

    /// <summary>The BOUNDARY_ACCEPT body, from the settings and the bound address.</summary>
    public JsonObject BuildAccept()
    {
        var db = Settings.Database;
        var config = new JsonObject();
        void Add(string name, string value) { if (!string.IsNullOrEmpty(value)) config[name] = value; }
        Add("authHeader", Settings.AuthHeader);
        Add("coreGridWebUri", BaseAddress);
        Add("loopbackGridWebUri", BaseAddress);
        Add("dbType", db.Type);
        Add("dbHost", db.Host);
        Add("dbPort", db.Port);
        Add("dbPassword", db.Password);
        Add("jdbcConnectionString", db.JdbcConnectionString);
        Add("adoConnectionString", db.AdoConnectionString);
        config["enabledDeviceOperations"] = new JsonObject
        {
            ["configurationUpdate"] = Settings.EnabledDeviceOperations.ConfigurationUpdate,
            ["firmwareUpgrade"] = Settings.EnabledDeviceOperations.FirmwareUpgrade,
        };
        Add("vehicleAdminPasswordMD5Hash", VehicleAdminPasswordMD5Hash);
        Add("parGroupKey", ParGroupKey);
        config["rfidConfig"] = RfidConfig.DeepClone();
        return new JsonObject { ["success"] = Settings.Grid.AcceptSuccess, ["config"] = config };
    }

    /// <summary>devices' Did = device.long_id of the row with that serial number; null when none or on a database error.</summary>
    public async Task<string> LookupDidAsync(string serialNumber)
    {
        if (string.IsNullOrEmpty(serialNumber)) return null;
        try
        {
            await using var connection = new NpgsqlConnection(DatabaseConnectionString);
            await connection.OpenAsync();
            await using var command = new NpgsqlCommand("SELECT long_id FROM device WHERE serial_number = @sn LIMIT 1", connection);
            command.Parameters.AddWithValue("sn", serialNumber);
            return await command.ExecuteScalarAsync() as string;
        }
        catch (Exception e)
        {
            LastDatabaseError = e.Message;
            _logger.LogWarning("Did lookup for {Serial} failed: {Error}", serialNumber, e.Message);
            return null;
        }
    }

    /// <summary>Queues a command object (P6 §7.1) for the next feed poll; gives it an id when it has none.</summary>
    public int QueueCommand(JsonObject command)
    {
        lock (_commandLock)
        {
            int id;
            if (command["id"] is JsonValue v && v.TryGetValue(out int given)) id = given;
            else command["id"] = id = _nextCommandId + 1;
            _nextCommandId = Math.Max(_nextCommandId, id);
            _pendingCommands.Add(command);
            var signal = _commandSignal;
            _commandSignal = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            signal.TrySetResult();
            return id;
        }
    }

    public int PendingCommandCount { get { lock (_commandLock) return _pendingCommands.Count; } }

    internal async Task<List<JsonObject>> TakeCommandsAsync(TimeSpan wait, CancellationToken token)
    {
        var deadline = DateTime.UtcNow + wait;
        while (true)
        {
            Task signal;
            lock (_commandLock)
            {
                if (_pendingCommands.Count > 0)
                {
                    var taken = _pendingCommands.ToList();
                    _pendingCommands.Clear();
                    return taken;
                }
                signal = _commandSignal.Task;
            }
            var left = deadline - DateTime.UtcNow;
            if (left <= TimeSpan.Zero || token.IsCancellationRequested) return new List<JsonObject>();
            await Task.WhenAny(signal, Task.Delay(left, token)).ConfigureAwait(false);
        }
    }

    internal int NextGridId() => Interlocked.Increment(ref _nextGridId);
    internal string NextFeedId() => "feed-" + Interlocked.Increment(ref _nextFeedId);

    /// <summary>Sends a frame to every open grid connection (e.g. MKEEP_ALIVE {}).</summary>
    public Task SendGridMessageAsync(string type, JsonNode body) =>
        Task.WhenAll(GridConnections.Values.Select(c => c.SendAsync(type, body)));

    /// <summary>Closes every grid socket from the server side (close frame, then abort if the peer lingers).</summary>
    public Task CloseGridConnectionsAsync() => Task.WhenAll(GridConnections.Values.Select(c => c.CloseAsync()));

    /// <summary>Polls probe until it gives non-null/non-default, or the timeout passes (then default).</summary>
    public async Task<T> WaitForAsync<T>(Func<CoreServerState, T> probe, TimeSpan timeout)
    {
        var deadline = DateTime.UtcNow + timeout;
        while (true)
        {
            var value = probe(this);
            if (!EqualityComparer<T>.Default.Equals(value, default) || DateTime.UtcNow > deadline) return value;
            await Task.Delay(50);
        }
    }

    internal void MergeStatus(JsonNode body)
    {
        Statuses.Enqueue(body.DeepClone());
        if (body?["deviceStatuses"] is JsonArray devices)
            foreach (var device in devices.OfType<JsonObject>())
            {
                var did = device["did"]?.ToString();
                if (did == null) continue;
                var merged = DeviceStatuses.GetOrAdd(did, _ => new JsonObject());
                lock (merged)
                    foreach (var (name, value) in device) merged[name] = value?.DeepClone();
            }
        if (body?["commandResponses"] is JsonArray responses)
            foreach (var response in responses.OfType<JsonObject>())
                if (response["id"] is JsonValue id && id.TryGetValue(out int n)) CommandResponses[n] = response.DeepClone();
    }

    private static string Folder(string value, string contentRoot, string tempRoot, string name)
    {
        var path = string.IsNullOrWhiteSpace(value) ? System.IO.Path.Combine(tempRoot, name)
            : System.IO.Path.IsPathRooted(value) ? value : System.IO.Path.Combine(contentRoot, value);
        Directory.CreateDirectory(path);
        return path;
    }

    private static JsonNode ToJson(IConfigurationSection section)
    {
        var children = section.GetChildren().ToList();
        if (children.Count == 0)
        {
            var v = section.Value;
            if (string.IsNullOrEmpty(v)) return null;
            if (bool.TryParse(v, out var b)) return JsonValue.Create(b);
            if (long.TryParse(v, out var l)) return JsonValue.Create(l);
            return JsonValue.Create(v);
        }
        if (children.All(c => int.TryParse(c.Key, out _)))
            return new JsonArray(children.OrderBy(c => int.Parse(c.Key)).Select(ToJson).ToArray());
        var obj = new JsonObject();
        foreach (var c in children) obj[c.Key] = ToJson(c);
        return obj;
    }
}
