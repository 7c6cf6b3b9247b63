// Stand-in for the Core server, for Boundary's tests and local runs: the agent HTTP API and the /standin/ endpoints.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace CoreServer;

public static class AgentApi
{
    public static void Map(WebApplication app)
    {
        // Every agent API call must carry the configured Authorization header verbatim.
        app.Use(async (context, next) =>
        {
            var state = context.RequestServices.GetRequiredService<CoreServerState>();
            if (context.Request.Path.StartsWithSegments("/api"))
            {
                if (context.Request.Headers.Authorization.ToString() != state.Settings.AuthHeader)
                {
                    Interlocked.Increment(ref state.UnauthorizedCount);
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
            }
            await next(context);
        });

        app.MapPost("/api/account/login/grid", (HttpContext context, CoreServerState state) =>
        {
            Interlocked.Increment(ref state.LoginCount);
            var session = Guid.NewGuid().ToString("N");
            context.Response.Cookies.Append("CORESERVER_SESSION", session, new CookieOptions { HttpOnly = true, Path = "/" });
            return Results.Json(new JsonObject { ["session"] = session });
        });

        app.MapPost("/api/external/register", async (HttpRequest request, CoreServerState state) =>
        {
            var body = await ReadJsonAsync(request);
            if (Str(body, "agentId") == null) return Results.BadRequest("agentId missing");
            state.Registrations.Enqueue(body);
            return Results.Ok();
        });

        app.MapPost("/api/feeds", async (HttpRequest request, CoreServerState state) =>
        {
            await ReadJsonAsync(request);
            var feedId = state.NextFeedId();
            state.Feeds[feedId] = 0;
            return Results.Json(new JsonObject { ["feedId"] = feedId });
        });

        app.MapPost("/api/external/subscribe", async (HttpRequest request, CoreServerState state) =>
        {
            var body = await ReadJsonAsync(request);
            var feedId = Str(body, "feedId");
            if (feedId == null || !state.Feeds.ContainsKey(feedId)) return Results.NotFound("unknown feed " + feedId);
            state.Subscriptions.Enqueue(body);
            return Results.Ok();
        });

        app.MapGet("/api/feeds/{feedId}/events/{eventId:int}", PollFeedAsync);

        app.MapPost("/api/external/status", async (HttpRequest request, CoreServerState state) =>
        {
            var body = await ReadJsonAsync(request);
            if (body == null) return Results.BadRequest("no status body");
            if (Interlocked.Decrement(ref state.StatusFailuresToInject) >= 0) return Results.StatusCode(500);
            Interlocked.Exchange(ref state.StatusFailuresToInject, 0);
            if (Interlocked.Decrement(ref state.StatusAbortsToInject) >= 0) { request.HttpContext.Abort(); return Results.Empty; }
            Interlocked.Exchange(ref state.StatusAbortsToInject, 0);
            state.MergeStatus(body);
            return Results.Ok();
        });

        app.MapPost("/api/external/push/create", async (HttpRequest request, CoreServerState state) =>
        {
            var body = await ReadJsonAsync(request);
            var file = body?["file"];
            var did = Str(body, "did");
            var fileId = Str(file, "deviceFile");
            if (did == null || fileId == null) return Results.BadRequest("did and file.deviceFile are required");
            var push = state.Pushes.AddOrUpdate(did + "/" + fileId,
                _ => new PushRecord { Did = did, FileId = fileId },
                (_, old) => old.Cancelled ? new PushRecord { Did = did, FileId = fileId } : old);
            lock (push)
            {
                push.AgentId = Str(body, "agentId");
                push.Create = body.DeepClone();
                var metadata = body["metadata"];
                if (metadata?["tags"] != null) push.Tags = metadata["tags"].DeepClone();
                if (metadata?["bookmarks"] != null) push.Bookmarks = metadata["bookmarks"].DeepClone();
                var elements = (file["elements"] as JsonArray)?.Where(e => Str(e, "deviceFile") != null).ToList();
                var declared = elements is { Count: > 0 }
                    ? elements.Select(e => Declare(state, push, e, metadata?["digests"]?[Str(e, "deviceFile")])).ToList()
                    : new List<PushAsset> { Declare(state, push, file, metadata?["digests"]?[fileId]) };
                // A processed push has nothing left to upload, so only a pending one lists its assets.
                var assets = new JsonObject();
                foreach (var a in push.Completed ? Enumerable.Empty<PushAsset>() : push.Assets.Values) assets[a.DeviceFile] = new JsonObject { ["done"] = a.Uploaded };
                return Results.Json(new JsonObject
                {
                    ["state"] = push.Completed ? "PROCESSED" : "UPLOAD_PENDING",
                    ["elements"] = new JsonArray(declared.Select(a => (JsonNode)Chunk(a)).ToArray()),
                    ["assets"] = assets,
                });
            }
        });

        app.MapPost("/api/external/push/add-asset", async (HttpRequest request, CoreServerState state) =>
        {
            var body = await ReadJsonAsync(request);
            if (!TryFindPush(state, body, out var push)) return Results.NotFound("unknown push");
            if (Str(body?["asset"], "deviceFile") == null) return Results.BadRequest("asset.deviceFile missing");
            lock (push)
            {
                var asset = Declare(state, push, body["asset"], body["digest"]);
                return Results.Json(new JsonObject { ["chunks"] = new JsonArray(Chunk(asset)) });
            }
        });

        app.MapPut("/api/external/push/upload/{token}", async (string token, HttpRequest request, CoreServerState state) =>
        {
            if (!state.UploadTokens.TryGetValue(token, out var target)) return Results.NotFound("unknown upload url");
            var folder = Path.Combine(state.UploadFolder, Safe(target.Push.Did), Safe(target.Push.FileId));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, Safe(target.Asset.DeviceFile));
            long length;
            await using (var output = File.Create(path))
            {
                await request.Body.CopyToAsync(output);
                length = output.Length;
            }
            lock (target.Push)
            {
                target.Asset.Path = path;
                target.Asset.UploadedBytes = length;
                target.Asset.Uploaded = true;
            }
            return Results.Ok();
        });

        MapPushOperation(app, "tags", (push, body) => push.Tags = body["tags"]?.DeepClone());
        MapPushOperation(app, "bookmarks", (push, body) => push.Bookmarks = body["bookmarks"]?.DeepClone());
        MapPushOperation(app, "cancel", (push, _) => push.Cancelled = true);

        app.MapPost("/api/external/push/complete", async (HttpRequest request, CoreServerState state) =>
        {
            var body = await ReadJsonAsync(request);
            if (!TryFindPush(state, body, out var push)) return Results.NotFound("unknown push");
            var completed = push.AllUploaded && !push.Cancelled;
            lock (push)
            {
                push.CompleteCalls++;
                push.Completed |= completed;
            }
            return Results.Json(new JsonObject { ["completed"] = completed });
        });

        app.MapGet("/api/external/firmware/{imageId}/{subImageId}", (string imageId, string subImageId, HttpRequest request, CoreServerState state) =>
        {
            state.FirmwareRequests.Enqueue(new JsonObject
            {
                ["imageId"] = imageId, ["subImageId"] = subImageId, ["deviceId"] = request.Query["deviceId"].ToString(),
            });
            var path = Path.Combine(state.FirmwareFolder, imageId, subImageId);
            if (imageId != Safe(imageId) || subImageId != Safe(subImageId) || !File.Exists(path)) return Results.NotFound();
            return Results.File(path, "application/octet-stream");
        });

        app.MapPost("/api/external/officerpreferences", async (HttpRequest request, CoreServerState state) =>
        {
            var body = await ReadJsonAsync(request);
            if (body?["userId"] == null) return Results.BadRequest("userId missing");
            state.OfficerPreferences.Enqueue(body);
            return Results.Ok();
        });

        app.MapGet("/api/external/ecmsPublicKey", (CoreServerState state) => Results.Json(new JsonObject
        {
            ["publicKey"] = state.EcmsPublicKeyPem,
            ["metadata"] = new JsonObject
            {
                ["date"] = state.EcmsPublicKeyDate.ToString("o"),
                ["version"] = state.Settings.EcmsPublicKeyVersion,
                ["hash"] = new JsonArray(SHA256.HashData(state.EcmsPublicKeyDer).Select(b => (JsonNode)(int)b).ToArray()),
                ["force"] = false,
            },
        }));

        app.MapGet("/api/connection-info", (CoreServerState state) => Results.Json(new JsonObject
        {
            ["coreServerUri"] = state.BaseAddress,
            ["gridUri"] = state.GridUri,
            ["agentIds"] = new JsonArray(state.Registrations.Select(r => Str(r, "agentId")).Distinct().Select(a => (JsonNode)a).ToArray()),
            ["connectedGridInstances"] = state.GridConnectionCount,
            ["serverTime"] = DateTime.UtcNow.ToString("o"),
        }));

        // Stand-in only: no authorization.
        app.MapPost("/standin/commands", async (HttpRequest request, CoreServerState state) =>
        {
            var body = await ReadJsonAsync(request);
            var commands = body is JsonArray array ? array.OfType<JsonObject>().ToList() : body is JsonObject one ? new List<JsonObject> { one } : null;
            if (commands == null || commands.Count == 0) return Results.BadRequest("a command object or an array of them");
            var ids = commands.Select(c => (JsonNode)state.QueueCommand((JsonObject)c.DeepClone())).ToArray();
            return Results.Json(new JsonObject { ["queued"] = new JsonArray(ids) });
        });

        app.MapGet("/standin/statuses", (CoreServerState state) => Results.Json(new
        {
            statuses = state.Statuses,
            devices = state.DeviceStatuses.ToDictionary(p => p.Key, p => { lock (p.Value) return p.Value.DeepClone(); }),
            commandResponses = state.CommandResponses,
        }));

        app.MapGet("/standin/pushes", (CoreServerState state) => Results.Json(state.Pushes.Values.Select(p => p.ToJson())));

        app.MapGet("/standin/grid", (CoreServerState state) => Results.Json(new
        {
            connections = state.GridConnectionCount,
            connectionsAccepted = state.GridConnectionsAccepted,
            authFailures = state.GridAuthFailures,
            helloSeen = state.HelloSeen,
            readySeen = state.ReadySeen,
            lastHello = state.LastHello,
            registered = state.RegisteredDevices,
            errors = state.GridErrors,
            messages = state.GridMessages,
            lastDatabaseError = state.LastDatabaseError,
        }));

        app.MapPost("/standin/grid/close", async (CoreServerState state) =>
        {
            var count = state.GridConnectionCount;
            await state.CloseGridConnectionsAsync();
            return Results.Json(new JsonObject { ["closed"] = count });
        });

        app.MapGet("/standin/agent", (CoreServerState state) => Results.Json(new
        {
            logins = state.LoginCount,
            unauthorized = state.UnauthorizedCount,
            registrations = state.Registrations,
            subscriptions = state.Subscriptions,
            feeds = state.Feeds,
            pendingCommands = state.PendingCommandCount,
            deliveredCommands = state.DeliveredCommands,
            officerPreferences = state.OfficerPreferences,
            firmwareRequests = state.FirmwareRequests,
        }));
    }

    private static async Task<IResult> PollFeedAsync(string feedId, int eventId, HttpContext context, CoreServerState state, IHostApplicationLifetime lifetime)
    {
        if (!state.Feeds.ContainsKey(feedId)) return Results.NotFound("unknown feed " + feedId);
        state.Feeds[feedId] = eventId;
        using var stop = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, lifetime.ApplicationStopping);
        var commands = await state.TakeCommandsAsync(TimeSpan.FromSeconds(state.Settings.FeedPollSeconds), stop.Token);
        if (commands.Count == 0) return Results.Json(new JsonObject { ["id"] = eventId, ["nextId"] = eventId });
        foreach (var c in commands) state.DeliveredCommands.Enqueue(c.DeepClone());
        return Results.Json(new JsonObject
        {
            ["id"] = eventId,
            ["data"] = new JsonObject
            {
                [eventId.ToString()] = new JsonObject { ["agentCommands"] = new JsonArray(commands.Select(c => (JsonNode)c).ToArray()) },
            },
            ["nextId"] = eventId + 1,
        });
    }

    private static PushAsset Declare(CoreServerState state, PushRecord push, JsonNode element, JsonNode digest)
    {
        var deviceFile = Str(element, "deviceFile");
        if (!push.Assets.TryGetValue(deviceFile, out var asset))
        {
            var token = Guid.NewGuid().ToString("N");
            asset = new PushAsset { DeviceFile = deviceFile, Url = "/api/external/push/upload/" + token };
            push.Assets[deviceFile] = asset;
            state.UploadTokens[token] = (push, asset);
        }
        asset.ImportFile = Str(element, "importFile") ?? asset.ImportFile;
        asset.Size = element["size"] is JsonValue size && size.TryGetValue(out long n) ? n : asset.Size;
        asset.Digest = digest?.DeepClone() ?? asset.Digest;
        return asset;
    }

    private static void MapPushOperation(WebApplication app, string name, Action<PushRecord, JsonNode> apply) =>
        app.MapPost("/api/external/push/" + name, async (HttpRequest request, CoreServerState state) =>
        {
            var body = await ReadJsonAsync(request);
            if (!TryFindPush(state, body, out var push)) return Results.NotFound("unknown push");
            lock (push) apply(push, body);
            return Results.Ok();
        });

    private static JsonObject Chunk(PushAsset asset) => new() { ["url"] = asset.Url, ["offset"] = 0, ["size"] = asset.Size };

    private static bool TryFindPush(CoreServerState state, JsonNode body, out PushRecord push)
    {
        push = null;
        var did = Str(body, "did");
        var fileId = Str(body, "fileId");
        return did != null && fileId != null && state.Pushes.TryGetValue(did + "/" + fileId, out push);
    }

    private static string Safe(string name) =>
        name is null or "" or "." or ".." ? "_" : string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == '\\' ? '_' : c));

    private static string Str(JsonNode node, string name) => node is JsonObject o && o[name] is JsonValue v ? v.ToString() : null;

    private static async Task<JsonNode> ReadJsonAsync(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        var text = await reader.ReadToEndAsync();
        try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text); }
        catch (Exception) { return null; }
    }
}
