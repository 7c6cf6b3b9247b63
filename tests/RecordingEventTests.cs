/*
 * Drives the boundary's recording-event HTTP API end to end, as a device would, and checks what
 * reaches the Core server's push records. RecordingEventFixture inserts a device row and creates
 * its session through the registry. It then hands back an HttpClient whose default headers carry a
 * self-signed certificate for that serial and a tenant id. Each test creates an event, declares
 * its assets, uploads them as multipart and completes the event. State is read back from
 * Core.Pushes under the key PushKey builds from the Did and reid. PostAsync, GetAsync and
 * UploadAsync all go through ReadAsync, which fails the test on any 5xx answer.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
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

/// <summary>
/// Boundary with the client certificate taken from the forwarding header (validation off), against
/// the stand-in; devices get their sessions through the program's registry.
/// </summary>
public class RecordingEventFixture : BoundaryFixture
{
    /// <summary>
    /// Turns on reading the client certificate from the forwarded X-ARR-ClientCert header and turns
    /// off device-certificate validation. RegisterDeviceAsync puts a self-signed certificate in
    /// that header.
    /// </summary>
    protected override void Configure(IWebHostBuilder builder)
    {
        builder.UseSetting("CertificateForwarding:CertificateForwardingEnabled", "true");
        builder.UseSetting("ValidateDeviceCertificate", "false");
    }

    /// <summary>A device row with a unique serial and Did, a session for it, and a client carrying its certificate.</summary>
    public async Task<(string Serial, string Did, HttpClient Client)> RegisterDeviceAsync()
    {
        // The serial is "RE" plus the first 12 hex digits of a new GUID in upper case, so each
        // call gets a 14-character serial no other test uses. The Did is likewise built from a
        // fresh GUID.
        var serial = "RE" + Guid.NewGuid().ToString("N")[..12].ToUpperInvariant();
        var did = "did-" + Guid.NewGuid().ToString("N");
        // The row is written and the connection disposed before CreateAsync runs. The assertion
        // below expects the session's Did to equal the long_id written here for this serial.
        await using (var connection = new NpgsqlConnection(Core.DatabaseConnectionString))
        {
            await connection.OpenAsync();
            await using var insert = new NpgsqlCommand(
                "INSERT INTO device (long_id, serial_number, deleted, device_type, firmware_auto_upgrade_enabled, assignment_state, version) VALUES (@did, @sn, 0, 16, false, 0, 1)",
                connection);
            insert.Parameters.AddWithValue("did", did);
            insert.Parameters.AddWithValue("sn", serial);
            await insert.ExecuteNonQueryAsync();
        }
        var session = await Factory.Services.GetRequiredService<IDeviceSessionRegistry>()
            .CreateAsync(new Device(serial) { DeviceType = DeviceType.m500 });
        // Confirms that registration resolved this serial to the inserted row. If it did not,
        // every later Push lookup by Did would miss.
        Assert.Equal(did, session.Did);

        // The P-256 key signs a certificate whose subject CN is the serial. It is valid from one
        // day before now to one day after.
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        using var certificate = new CertificateRequest("CN=" + serial, key, HashAlgorithmName.SHA256)
            .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        var client = Factory.CreateClient();
        // The certificate is sent as base64 of its DER bytes. Because these are default headers,
        // every request from this client carries it, along with a random tenant id.
        client.DefaultRequestHeaders.Add("X-ARR-ClientCert", Convert.ToBase64String(certificate.Export(X509ContentType.Cert)));
        client.DefaultRequestHeaders.Add("X-WG-Tenant-Id", Guid.NewGuid().ToString());
        return (serial, did, client);
    }
}

/// <summary>
/// Binds RecordingEventFixture to a named collection. Test classes marked with that name share one
/// fixture instance instead of each building its own.
/// </summary>
[CollectionDefinition(Name)]
public class RecordingEventCollection : ICollectionFixture<RecordingEventFixture>
{
    public const string Name = "RecordingEvents";
}

[Collection(RecordingEventCollection.Name)]
public class RecordingEventTests
{
    /// <summary>
    /// The event start sent in every create body. Bookmark offsets are measured from it, as the
    /// first test checks.
    /// </summary>
    private const string Start = "2024-05-01T10:00:00.000Z";
    private readonly RecordingEventFixture _fixture;

    public RecordingEventTests(RecordingEventFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task V1_DeviceUploadsARecordingEventWithTwoAssetsOneOnStream2()
    {
        var (serial, did, client) = await _fixture.RegisterDeviceAsync();
        // The payloads are random and of different sizes, so a file read back for the wrong asset
        // fails the byte comparison.
        var (reid, bytesA, bytesB) = (NewReid(), Bytes(3000), Bytes(5000));

        // Sends one top-level asset, a.mp4, and one asset, b.mp4, on stream 2. Only the stream-2
        // entry comes back under streams, and it carries the same event id.
        var created = await PostAsync(client, "api/RecordingEvents", CreateBody(serial, reid, ("a.mp4", bytesA, null), ("b.mp4", bytesB, 2)));
        Assert.Equal(HttpStatusCode.Created, created.Status);
        var eventId = created.Body["data"]["recordingEventId"].Value<string>();
        Assert.True(Guid.TryParse(eventId, out _));
        Assert.Equal(reid, created.Body["data"]["reid"].Value<string>());
        var stream = Assert.Single(created.Body["data"]["streams"]);
        Assert.Equal(2, stream["streamNumber"].Value<int>());
        Assert.Equal(eventId, stream["recordingEventId"].Value<string>());
        // The record is fetched once and read again after each later request. The assertions below
        // expect it to show tags, bookmarks, file paths and completion added afterwards.
        var push = Push(did, reid);
        // Stream assets are keyed under their stream's name. Ordinal order puts "Stream2/b.mp4"
        // ('S' is 0x53) before "a.mp4" ('a' is 0x61). The create alone already gives the push a's
        // MD5 as lowercase hex.
        Assert.Equal(new[] { "Stream2/b.mp4", "a.mp4" }, push.Assets.Keys.Order(StringComparer.Ordinal));
        Assert.Equal(Md5(bytesA), push.Assets["a.mp4"].Digest["digest"].GetValue<string>());

        var root = $"api/RecordingEvents/{eventId}";
        // Two tag posts carry one tag each, and both end up in the push's tags, so the second does
        // not replace the first.
        Assert.Equal(HttpStatusCode.Created, (await PostAsync(client, root + "/tags", new { tags = new[] { new { field = "case", value = "42" } } })).Status);
        Assert.Equal(HttpStatusCode.Created, (await PostAsync(client, root + "/tags", new { tags = new[] { new { field = "unit", value = "7" } } })).Status);
        Assert.Equal("42", push.Tags["case"].GetValue<string>());
        Assert.Equal("7", push.Tags["unit"].GetValue<string>());
        // A bookmark at 10:00:02.500 against Start 10:00:00.000 gives an offset of 2500 ms in the
        // push.
        Assert.Equal(HttpStatusCode.Created, (await PostAsync(client, root + "/bookmarks", new { bookmarks = new[] { new { time = "2024-05-01T10:00:02.500Z", label = "stop" } } })).Status);
        var bookmark = Assert.Single(push.Bookmarks.AsArray());
        Assert.Equal(2500, bookmark["offset"].GetValue<long>());
        Assert.Equal("stop", bookmark["label"].GetValue<string>());

        // Stream assets are declared and uploaded under /streams/{n}/assets, top-level ones under
        // /assets. A declared asset reads Started until its bytes arrive.
        var assetA = await DeclareAsync(client, root + "/assets", "a.mp4", bytesA);
        var assetB = await DeclareAsync(client, root + "/streams/2/assets", "b.mp4", bytesB);
        Assert.Equal("Started", (await GetAsync(client, $"{root}/assets/{assetA}/status")).Body["data"]["status"].Value<string>());

        // The upload itself answers Pending. Yet the bytes are already in files under the Core
        // server's upload folder, and the status read afterwards says Completed.
        var uploadA = await UploadAsync(client, $"{root}/assets/{assetA}", "a.mp4", bytesA);
        var uploadB = await UploadAsync(client, $"{root}/streams/2/assets/{assetB}", "b.mp4", bytesB);
        Assert.Equal(HttpStatusCode.Created, uploadA.Status);
        Assert.Equal(assetA, uploadA.Body["data"]["assetId"].Value<string>());
        Assert.Equal("Pending", uploadA.Body["data"]["status"].Value<string>());
        Assert.Equal(HttpStatusCode.Created, uploadB.Status);
        Assert.Equal(bytesA, File.ReadAllBytes(push.Assets["a.mp4"].Path));
        Assert.Equal(bytesB, File.ReadAllBytes(push.Assets["Stream2/b.mp4"].Path));
        Assert.StartsWith(_fixture.Core.UploadFolder, push.Assets["a.mp4"].Path);

        var statusA = await GetAsync(client, $"{root}/assets/{assetA}/status");
        Assert.Equal(assetA, statusA.Body["data"]["assetId"].Value<string>());
        Assert.Equal("Completed", statusA.Body["data"]["status"].Value<string>());
        Assert.Equal("Completed", (await GetAsync(client, $"{root}/streams/2/assets/{assetB}/status")).Body["data"]["status"].Value<string>());
        // Completing an asset that is already Completed answers with the bare string Completed as
        // the data value.
        Assert.Equal("Completed", (await PostAsync(client, $"{root}/assets/{assetA}/complete", null)).Body["data"].Value<string>());
        Assert.Equal("Completed", (await PostAsync(client, $"{root}/streams/2/assets/{assetB}/complete", null)).Body["data"].Value<string>());

        // Event completion answers 200 with status Ok and marks the push completed. ExitCodes
        // staying empty means the fixture recorded no exit code during the test.
        var completed = await PostAsync(client, root + "/complete", null);
        Assert.Equal(HttpStatusCode.OK, completed.Status);
        Assert.Equal(eventId, completed.Body["data"]["recordingEventId"].Value<string>());
        Assert.Equal("Ok", completed.Body["data"]["status"].Value<string>());
        Assert.True(push.Completed);
        Assert.Empty(_fixture.ExitCodes);
    }

    [Fact]
    public async Task V2_DeviceUploadsARecordingEvent()
    {
        var (serial, did, client) = await _fixture.RegisterDeviceAsync();
        var (reid, bytes) = (NewReid(), Bytes(1000));

        // Runs the same flow with api-version=2.0 passed as a query string on every call.
        var created = await PostAsync(client, "api/RecordingEvents?api-version=2.0", CreateBody(serial, reid, ("c.mp4", bytes, null)));
        Assert.Equal(HttpStatusCode.Created, created.Status);
        // A string JValue formats as its bare value, so the id goes into the path without quotes.
        var root = $"api/RecordingEvents/{created.Body["data"]["recordingEventId"]}";
        var asset = await DeclareAsync(client, root + "/assets?api-version=2.0", "c.mp4", bytes);
        Assert.Equal(HttpStatusCode.Created, (await UploadAsync(client, $"{root}/assets/{asset}?api-version=2.0", "c.mp4", bytes)).Status);
        Assert.Equal(bytes, File.ReadAllBytes(Push(did, reid).Assets["c.mp4"].Path));
        Assert.Equal("Completed", (await GetAsync(client, $"{root}/assets/{asset}/status?api-version=2.0")).Body["data"]["status"].Value<string>());

        var completed = await PostAsync(client, root + "/complete?api-version=2.0", null);
        Assert.Equal("Ok", completed.Body["data"]["status"].Value<string>());
        Assert.True(Push(did, reid).Completed);

        // Once the push is processed, creating the event again needs no push: 204 without a body.
        var again = await PostAsync(client, "api/RecordingEvents?api-version=2.0", CreateBody(serial, reid, ("c.mp4", bytes, null)));
        // Body is null here because ReadAsync returns null for an empty response text.
        Assert.Equal(HttpStatusCode.NoContent, again.Status);
        Assert.Null(again.Body);
    }

    [Fact]
    public async Task CreateAgain_Answers200WithTheUploadsAlreadyDone()
    {
        var (serial, did, client) = await _fixture.RegisterDeviceAsync();
        var (reid, bytes) = (NewReid(), Bytes(800));
        // The same body object is posted twice. Both creates therefore carry the same serial,
        // reid, deviceId and asset list.
        var body = CreateBody(serial, reid, ("d.mp4", bytes, null));

        var first = await PostAsync(client, "api/RecordingEvents", body);
        var root = $"api/RecordingEvents/{first.Body["data"]["recordingEventId"]}";
        var asset = await DeclareAsync(client, root + "/assets", "d.mp4", bytes);
        await UploadAsync(client, $"{root}/assets/{asset}", "d.mp4", bytes);

        // Repeating the create while the event is still open answers 200 rather than 201, and
        // echoes the same reid.
        var again = await PostAsync(client, "api/RecordingEvents", body);
        Assert.Equal(HttpStatusCode.OK, again.Status);
        Assert.Equal(reid, again.Body["data"]["reid"].Value<string>());

        // The repeated create takes over the upload already done: the event completes without another upload.
        var completed = await PostAsync(client, $"api/RecordingEvents/{again.Body["data"]["recordingEventId"]}/complete", null);
        Assert.Equal("Ok", completed.Body["data"]["status"].Value<string>());
        Assert.True(Push(did, reid).Completed);
    }

    [Fact]
    public async Task CompleteEvent_WithAnAssetNotUploaded_AnswersFailedWithoutCompletingThePush()
    {
        var (serial, did, client) = await _fixture.RegisterDeviceAsync();
        var (reid, bytesE, bytesF) = (NewReid(), Bytes(500), Bytes(600));

        // The create announces two assets, but only e.mp4 is declared and uploaded; f.mp4 is never
        // declared.
        var created = await PostAsync(client, "api/RecordingEvents", CreateBody(serial, reid, ("e.mp4", bytesE, null), ("f.mp4", bytesF, null)));
        var eventId = created.Body["data"]["recordingEventId"].Value<string>();
        var root = $"api/RecordingEvents/{eventId}";
        var asset = await DeclareAsync(client, root + "/assets", "e.mp4", bytesE);
        await UploadAsync(client, $"{root}/assets/{asset}", "e.mp4", bytesE);

        var completed = await PostAsync(client, root + "/complete", null);
        Assert.Equal(HttpStatusCode.OK, completed.Status);
        Assert.Equal(eventId, completed.Body["data"]["recordingEventId"].Value<string>());
        Assert.Equal("Failed", completed.Body["data"]["status"].Value<string>());
        // Status Failed comes back without any completion call reaching the push, so CompleteCalls
        // stays 0.
        Assert.Equal(0, Push(did, reid).CompleteCalls);
        Assert.False(Push(did, reid).Completed);
    }

    [Fact]
    public async Task CompleteEvent_WhenTheCoreServerNeverCompletesThePush_AnswersFailedAfterItsWait_AndStopsAsking()
    {
        var (serial, did, client) = await _fixture.RegisterDeviceAsync();
        var (reid, bytes) = (NewReid(), Bytes(700));
        var created = await PostAsync(client, "api/RecordingEvents", CreateBody(serial, reid, ("h.mp4", bytes, null)));
        var root = $"api/RecordingEvents/{created.Body["data"]["recordingEventId"]}";
        var asset = await DeclareAsync(client, root + "/assets", "h.mp4", bytes);
        // Short of its declared size, so the stand-in never reports the push complete.
        await UploadAsync(client, $"{root}/assets/{asset}", "h.mp4", bytes[..100]);

        // The call returns only once the boundary has stopped retrying, which is why the count
        // read next is already above one.
        var completed = await PostAsync(client, root + "/complete", null);

        Assert.Equal("Failed", completed.Body["data"]["status"].Value<string>());
        var calls = Push(did, reid).CompleteCalls;
        Assert.True(calls > 1);
        Assert.False(Push(did, reid).Completed);
        // Its retries wait up to 10 s between calls: none comes after the answer.
        await Task.Delay(TimeSpan.FromSeconds(8));
        Assert.Equal(calls, Push(did, reid).CompleteCalls);
    }

    [Fact]
    public async Task DeclareAsset_AfterTheCoreServerFailedTheFirstDeclaration_IsDeclared()
    {
        var (serial, did, client) = await _fixture.RegisterDeviceAsync();
        var (reid, bytes) = (NewReid(), Bytes(400));
        var created = await PostAsync(client, "api/RecordingEvents", CreateBody(serial, reid, ("k.mp4", bytes, null)));
        var root = $"api/RecordingEvents/{created.Body["data"]["recordingEventId"]}";
        // While the Core server does not know the push, it answers the declaration 404.
        var key = PushKey(did, reid);
        // Taking the record out of Pushes hides the push from the Core server. It is put back
        // under the same key before the second declaration.
        Assert.True(_fixture.Core.Pushes.TryRemove(key, out var push));
        // client.PostAsync is called directly, so the error answer's body is not parsed as JSON.
        Assert.NotEqual(HttpStatusCode.Created, (await client.PostAsync(root + "/assets", Json(Asset("k.mp4", bytes)))).StatusCode);
        _fixture.Core.Pushes[key] = push;

        await DeclareAsync(client, root + "/assets", "k.mp4", bytes);
    }

    [Fact]
    public async Task UploadAsset_WithoutAFilePart_Answers400()
    {
        var (serial, _, client) = await _fixture.RegisterDeviceAsync();
        var bytes = Bytes(100);
        var created = await PostAsync(client, "api/RecordingEvents", CreateBody(serial, NewReid(), ("g.mp4", bytes, null)));
        var root = $"api/RecordingEvents/{created.Body["data"]["recordingEventId"]}";
        var asset = await DeclareAsync(client, root + "/assets", "g.mp4", bytes);

        // One part without a Content-Disposition: no file part at all.
        var multipart = new StringContent("--b\r\nContent-Type: text/plain\r\n\r\nnot a file\r\n--b--\r\n");
        multipart.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data; boundary=b");
        var response = await client.PostAsync($"{root}/assets/{asset}", multipart);

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // The rejected upload leaves the asset in Started, as it was right after the declaration.
        Assert.Equal("Started", (await GetAsync(client, $"{root}/assets/{asset}/status")).Body["data"]["status"].Value<string>());
    }

    private PushRecord Push(string did, string reid) => _fixture.Core.Pushes[PushKey(did, reid)];

    /// <summary>
    /// Example: Did "did-ab" and reid "WG:12" give "did-ab/WG-12.wge". Only colons in the reid are
    /// replaced.
    /// </summary>
    private static string PushKey(string did, string reid) => did + "/" + reid.Replace(":", "-") + ".wge";

    /// <summary>
    /// "WG:" plus 32 hex digits, unique per call.
    /// </summary>
    private static string NewReid() => "WG:" + Guid.NewGuid().ToString("N");

    private static byte[] Bytes(int length) => RandomNumberGenerator.GetBytes(length);

    /// <summary>
    /// MD5 in lowercase hex. The asset's digitalHash and the push's stored digest are both compared
    /// in this form.
    /// </summary>
    private static string Md5(byte[] bytes) => Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();

    /// <summary>
    /// The declared size and hash are taken from the full array. An upload of a shorter slice
    /// therefore no longer matches its declaration.
    /// </summary>
    private static object Asset(string name, byte[] bytes) => new
    {
        fileName = name, fileExtension = "mp4", mediaType = "video/mp4", fileSize = bytes.Length, digitalHash = Md5(bytes), digitalHashType = "MD5",
    };

    /// <summary>
    /// Files with a null Stream go into assets; each file with a stream number gets its own stream
    /// entry named "Stream"+n holding just that file. Example: a 3000-byte a.mp4 and a 5000-byte
    /// b.mp4 on stream 2 give totalEventSize 8000, totalFiles 2, one asset and one stream named
    /// "Stream2".
    /// </summary>
    private static object CreateBody(string serial, string reid, params (string Name, byte[] Bytes, int? Stream)[] files) => new
    {
        deviceId = Guid.NewGuid().ToString(),
        officerId = Guid.Empty.ToString(),
        serialNumber = serial,
        reid,
        startDatetime = Start,
        stopDatetime = "2024-05-01T10:01:00.000Z",
        timeZone = "UTC",
        totalEventSize = files.Sum(f => (long)f.Bytes.Length),
        totalFiles = files.Length,
        assets = files.Where(f => f.Stream == null).Select(f => Asset(f.Name, f.Bytes)).ToArray(),
        streams = files.Where(f => f.Stream != null).Select(f => new
        {
            name = "Stream" + f.Stream, streamNumber = f.Stream, sizeInBytes = f.Bytes.Length, assets = new[] { Asset(f.Name, f.Bytes) },
        }).ToArray(),
    };

    /// <summary>
    /// Posts the asset description and requires 201 with the echoed filename. Returns the assetId
    /// used in that asset's later URLs.
    /// </summary>
    private static async Task<string> DeclareAsync(HttpClient client, string url, string name, byte[] bytes)
    {
        var declared = await PostAsync(client, url, Asset(name, bytes));
        Assert.Equal(HttpStatusCode.Created, declared.Status);
        Assert.Equal(name, declared.Body["data"]["filename"].Value<string>());
        return declared.Body["data"]["assetId"].Value<string>();
    }

    /// <summary>
    /// Sends one multipart part named "file", with the given file name and the bytes as
    /// application/octet-stream.
    /// </summary>
    private static async Task<(HttpStatusCode Status, JObject Body)> UploadAsync(HttpClient client, string url, string name, byte[] bytes)
    {
        var file = new ByteArrayContent(bytes);
        file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        return await ReadAsync(await client.PostAsync(url, new MultipartFormDataContent { { file, "file", name } }));
    }

    /// <summary>
    /// A null body becomes "{}", so bodiless POSTs such as the complete calls still send a JSON
    /// object.
    /// </summary>
    private static StringContent Json(object body) =>
        new(body == null ? "{}" : Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

    private static async Task<(HttpStatusCode Status, JObject Body)> PostAsync(HttpClient client, string url, object body) =>
        await ReadAsync(await client.PostAsync(url, Json(body)));

    private static async Task<(HttpStatusCode Status, JObject Body)> GetAsync(HttpClient client, string url) =>
        await ReadAsync(await client.GetAsync(url));

    /// <summary>
    /// Any 5xx fails the test with the status and body text in the message. An empty body gives a
    /// null JObject; any other text must parse as a JSON object.
    /// </summary>
    private static async Task<(HttpStatusCode Status, JObject Body)> ReadAsync(HttpResponseMessage response)
    {
        var text = await response.Content.ReadAsStringAsync();
        Assert.True((int)response.StatusCode < 500, $"{response.StatusCode}: {text}");
        return (response.StatusCode, text.Length == 0 ? null : JObject.Parse(text));
    }
}
