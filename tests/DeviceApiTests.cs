/*
 * Runs the device-facing HTTP API end to end against the shared DeviceApiFixture. Each test builds
 * its own TestDevice, usually registers it, and calls endpoints with the device's HttpClient. It
 * then checks both the HTTP answer and what the fixture's Core recorded: registrations, device
 * statuses, pushes, firmware requests and officer preferences. Rows a device must reference, such
 * as firmware images and officers, are seeded with DeviceApiFixture.Sql before the device is
 * created. Results that reach Core later are awaited with predicate polls (StatusAtCoreAsync,
 * WaitForAsync) instead of being read once.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Minotor.Boundary.Services;
using Minotor.Boundary.WebAPI.Database;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Minotor.Boundary.Tests;

/// <summary>
/// Tests in one xUnit collection share a single fixture instance and do not run in parallel with
/// each other.
/// </summary>
[Collection(DeviceApiCollection.Name)]
public class DeviceApiTests
{
    /// <summary>
    /// The fixture and its Core outlive each test, so recorded state builds up; assertions
    /// therefore look up this test's own serial or Did rather than counting totals.
    /// </summary>
    private readonly DeviceApiFixture _fixture;

    public DeviceApiTests(DeviceApiFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// Only the latitude varies, so a test can find its own value (10.5, 20.25) in the text of
    /// Core's geoLocation status; longitude stays -3.2 and source 0.
    /// </summary>
    private static object Geo(double lat) => new { latitude = lat, longitude = -3.2, source = 0, sourceTime = DateTime.UtcNow };

    /// <summary>
    /// The device block shared by the presence, geoLocation and cameras bodies.
    /// </summary>
    private static object Device(TestDevice d) => new { serialNumber = d.Serial, type = d.Kind };

    /// <summary>
    /// Reads the body before asserting success so that a failure message can show it, then parses
    /// it with TestDevice.ParseJson.
    /// </summary>
    private static async Task<JObject> Json(HttpResponseMessage response)
    {
        var body = await response.Content.ReadAsStringAsync();
        // The failure text carries the request URI, the numeric status and the server's body, for
        // example "…/status: 403 {…}".
        Assert.True(response.IsSuccessStatusCode, $"{response.RequestMessage?.RequestUri}: {(int)response.StatusCode} {body}");
        return TestDevice.ParseJson(body);
    }

    [Fact]
    public async Task Register_WithTheAgencyHeader_GivesDeviceIdAndRegistersAtTheGrid()
    {
        var device = await TestDevice.CreateAsync(_fixture);

        // The device registers with the default agency header that CreateAsync set up.
        var body = await Json(await device.RegisterAsync());

        Assert.Equal("Success", body["status"].Value<string>(), ignoreCase: true);
        Assert.True(Guid.TryParse(body["data"]["deviceId"].Value<string>(), out _));
        // systemTime must be UTC in round-trip form with exactly seven fractional digits, shaped
        // yyyy-MM-ddTHH:mm:ss.fffffffZ.
        Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\.\d{7}Z$", body["data"]["systemTime"].Value<string>());
        // Registration must also reach the grid, which Core records under the device's serial.
        Assert.True(_fixture.Core.RegisteredDevices.ContainsKey(device.Serial));
    }

    [Fact]
    public async Task Register_WithAnotherAgency_IsForbidden()
    {
        var device = await TestDevice.CreateAsync(_fixture);
        // HttpHeaders.Add appends a second value rather than replacing, so the tenant header is
        // removed first and then set to a random GUID.
        device.Client.DefaultRequestHeaders.Remove("X-WG-Tenant-Id");
        device.Client.DefaultRequestHeaders.Add("X-WG-Tenant-Id", Guid.NewGuid().ToString());

        var response = await device.RegisterAsync();

        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        // A refused registration must not reach Core at all.
        Assert.False(_fixture.Core.RegisteredDevices.ContainsKey(device.Serial));
    }

    [Fact]
    public async Task UnregisteredDevice_IsForbidden_AndAnUntrustedCertificateIsRefused()
    {
        var device = await TestDevice.CreateAsync(_fixture);
        // A random DeviceId was never registered, so the API has no record of this device under
        // that id.
        device.DeviceId = Guid.NewGuid();

        var response = await device.PostAsync("status", new { batteryPercentage = 50 });

        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        // The second half builds a self-signed client certificate that does not chain to the
        // fixture's CA; the EKU OID is the standard TLS client-authentication purpose.
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=" + device.Serial, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.2") }, false));
        using var selfSigned = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
        // The certificate is exported with its key and loaded back, so EmapiClient receives a
        // certificate object that holds its private key.
        using var untrusted = _fixture.EmapiClient(X509CertificateLoader.LoadPkcs12(selfSigned.Export(X509ContentType.Pkcs12), null));
        // Refusal shows up as a transport-level HttpRequestException, not as an HTTP status code.
        await Assert.ThrowsAnyAsync<HttpRequestException>(() => untrusted.GetAsync("api/connection-info"));
    }

    [Fact]
    public async Task StatusPresenceGeoLocationAndCameras_ReachTheStandInStatus()
    {
        // RegisteredAsync runs on the freshly created device, so every call below uses a
        // registered DeviceId.
        var device = await (await TestDevice.CreateAsync(_fixture)).RegisteredAsync();
        var now = DateTime.UtcNow;

        // eventsOnDisk = 3 is the value traced to Core below.
        var status = await Json(await device.PostAsync("status", new { fullyCharged = false, batteryPercentage = 42, capacityPercentage = 90, eventsOnDisk = 3, eventsSizeOnDisk = 3000 }));
        Assert.NotNull(status["data"]["systemTime"]);
        // Core may update its status after the HTTP call returns, so this polls until
        // pushUploadStatus appears. The posted eventsOnDisk of 3 must come out as
        // videosAwaitingUploadCount = 3.
        var atCore = await device.StatusAtCoreAsync(_fixture, s => s["pushUploadStatus"] != null);
        Assert.Equal(3, atCore?["pushUploadStatus"]?["videosAwaitingUploadCount"]?.Value<int>());

        // Presence carries a location with geoLocationPolicy set, so its latitude of 10.5 is
        // expected in Core's status.
        Assert.Equal(HttpStatusCode.Created, (await device.PostAsync("presence", new
        {
            currentTime = now, device = Device(device), geoLocationPolicy = true, geoLocation = Geo(10.5),
            presence = new { sourceTime = now, userPresence = "Present", officer = new { name = "A", email = "a@b", guid = Guid.NewGuid() } },
        })).StatusCode);
        Assert.NotNull(await device.StatusAtCoreAsync(_fixture, s => s["geoLocation"]?.ToString().Contains("10.5") == true));

        // The dedicated geoLocation endpoint then replaces it with 20.25.
        Assert.Equal(HttpStatusCode.Created, (await device.PostAsync("geoLocation", new { currentTime = now, device = Device(device), geoLocation = Geo(20.25) })).StatusCode);
        Assert.NotNull(await device.StatusAtCoreAsync(_fixture, s => s["geoLocation"]?.ToString().Contains("20.25") == true));

        // The same recording and streaming objects are used by both the camera and the microphone.
        var recording = new { status = new { isActive = true, time = now } };
        var streaming = new { status = new { isCapable = true, isActive = false, time = now } };
        Assert.Equal(HttpStatusCode.Created, (await device.PostAsync("cameras", new
        {
            currentTime = now, device = Device(device),
            cameras = new[] { new { name = "front-cam", isOn = true, recording, liveStreaming = streaming } },
            mics = new[] { new { name = "mic-1", isOn = true, isMuted = false, recording, liveStreaming = streaming } },
        })).StatusCode);
        // Waiting on "cameras" ensures the cameras update has landed. With a camera whose
        // recording is active, Core's top-level recording field reads "recording".
        atCore = await device.StatusAtCoreAsync(_fixture, s => s["cameras"] != null);
        Assert.Contains("front-cam", atCore?["cameras"]?.ToString() ?? "");
        Assert.Equal("recording", atCore["recording"]?.Value<string>());
    }

    [Fact]
    public async Task GeoLocation_WithoutALocation_FailsValidation_AndNothingReachesTheStandIn()
    {
        var device = await (await TestDevice.CreateAsync(_fixture)).RegisteredAsync();

        var response = await device.PostAsync("geoLocation", new { currentTime = DateTime.UtcNow, device = Device(device) });

        // A validation failure answers 500 with status "Error" (EmapiExceptionFilter).
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal("Error", TestDevice.ParseJson(await response.Content.ReadAsStringAsync())["status"].Value<string>(), ignoreCase: true);
        // There is no event to wait for when nothing should arrive, so the test gives any
        // forwarded update half a second before checking for absence.
        await Task.Delay(500);
        // GetValueOrDefault also covers a device that has no status entry at all.
        Assert.Null(_fixture.Core.DeviceStatuses.GetValueOrDefault(device.Did)?["geoLocation"]);
    }

    [Theory]
    [InlineData("m500")]
    [InlineData("v700")]
    [InlineData("m500e")]
    [InlineData("svx")]
    public async Task ConfigurationStatusAndDownload_V1AndV2_ForEachDeviceKind(string kind)
    {
        var device = await (await TestDevice.CreateAsync(_fixture, kind)).RegisteredAsync();
        // The expected V1 hash is the lowercase hex MD5 of a fixed string that the test database's
        // settings are expected to match.
        var v1Hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("standin-admin"))).ToLowerInvariant();
        // V2 devices get the settings' "…:…:…:salt:hash" (Base64) as hex "salt:hash".
        var v2Parts = ((string)await DeviceApiFixture.Sql("SELECT device_security_admin_password_hashed FROM settings ORDER BY id LIMIT 1")).Split(':');
        // Parts from index 3 onward are each converted from Base64 to lowercase hex and joined
        // with ':'. For example, "a:b:c:AAE=:/w==" gives "0001:ff".
        var v2Hash = string.Join(":", v2Parts[3..].Select(p => Convert.ToHexString(Convert.FromBase64String(p)).ToLowerInvariant()));

        // Both API versions are checked against the same registered device; each has its own
        // expected hash.
        foreach (var (version, hash) in new[] { ("1.0", v1Hash), ("2.0", v2Hash) })
        {
            // configstatus reports the revision, and the configuration download for the same
            // version must embed that revision.
            var revision = (await Json(await device.Client.GetAsync($"api/Devices/{device.DeviceId}/configstatus?api-version={version}")))["data"]["contentRevision"].Value<string>();
            var download = await device.Client.GetAsync($"api/Devices/{device.DeviceId}/configuration?api-version={version}");
            var xml = await download.Content.ReadAsStringAsync();

            Assert.True(download.IsSuccessStatusCode, $"{kind} v{version}: {(int)download.StatusCode} {xml}");
            Assert.Equal("config_active.xml", download.Content.Headers.ContentDisposition?.FileName?.Trim('"'));
            Assert.False(string.IsNullOrEmpty(revision));
            Assert.Contains(revision, xml);
            // The configuration XML carries StringUtils.ToGuid(serial); the comparison ignores
            // case because GUID text may be upper or lower case.
            Assert.Contains(Utils.StringUtils.ToGuid(device.Serial).ToString(), xml, StringComparison.OrdinalIgnoreCase);
            Assert.Contains(hash, xml);
        }
    }

    [Fact]
    public async Task Firmware_DetailsAndDownloadThroughBoundary()
    {
        var imageId = Guid.NewGuid();
        // RETURNING id gives the numeric row id, which becomes the device's firmware target. The
        // random image_id is what the firmware endpoints expose.
        var imageRow = (long)await DeviceApiFixture.Sql(
            "INSERT INTO device_image (image_id, image_type, image_version, is_default, name, version) VALUES (@p0, 9, '9.9.9', false, 'test image', 0) RETURNING id", imageId.ToString());
        var device = await (await TestDevice.CreateAsync(_fixture, "v700", firmwareTargetId: imageRow)).RegisteredAsync();
        var bytes = RandomNumberGenerator.GetBytes(5000);
        // The image bytes go under FirmwareFolder/{imageId}/file, and the download must return
        // exactly these 5000 bytes.
        Directory.CreateDirectory(Path.Combine(_fixture.Core.FirmwareFolder, imageId.ToString()));
        await File.WriteAllBytesAsync(Path.Combine(_fixture.Core.FirmwareFolder, imageId.ToString(), "file"), bytes);

        var details = await Json(await device.Client.GetAsync($"api/Devices/{device.DeviceId}/firmware"));
        var download = await device.Client.GetAsync($"api/Firmware/{imageId}/download");

        Assert.Equal(imageId, Guid.Parse(details["data"]["firmwareId"].Value<string>()));
        Assert.Equal("9.9.9", details["data"]["version"].Value<string>());
        // The URI the device receives points at the Boundary's own download route, not at Core.
        Assert.Contains($"/api/firmware/{imageId}/download", details["data"]["firmwareUri"].Value<string>());
        Assert.Equal(HttpStatusCode.OK, download.StatusCode);
        Assert.Equal(bytes, await download.Content.ReadAsByteArrayAsync());
        // Core must have logged a firmware request for this image and this device's Did, showing
        // that the download went through Core.
        Assert.Contains(_fixture.Core.FirmwareRequests, r => r["imageId"].ToString() == imageId.ToString() && r["deviceId"].ToString() == device.Did);
    }

    [Fact]
    public async Task MetricsAndStateCaptures_CreateUploadAndUpdate_BytesReachTheStandIn()
    {
        var device = await (await TestDevice.CreateAsync(_fixture)).RegisteredAsync();

        // Creating a metric returns its id directly as the data string, while a state capture
        // (below) returns an object with an id field.
        var metricId = (await Json(await device.PostAsync("metrics", new { fileName = "metrics.zip" })))["data"].Value<string>();
        var metricBytes = RandomNumberGenerator.GetBytes(2048);
        // Upload goes to the id the create call returned; see Form for the multipart shape.
        var metricUpload = await device.Client.PostAsync($"api/Devices/{device.DeviceId}/metrics/{metricId}", Form(metricBytes, "metrics.zip"));

        var captureId = (await Json(await device.PostAsync("stateCaptures", new { fileName = "capture.tgz" })))["data"]["id"].Value<string>();
        var captureBytes = RandomNumberGenerator.GetBytes(4096);
        var captureUpload = await device.Client.PostAsync($"api/Devices/{device.DeviceId}/stateCaptures/{captureId}", Form(captureBytes, "capture.tgz"));
        // The PUT sets the capture's uri, and its response must echo the same capture id.
        var update = await device.Client.PutAsJsonAsync($"api/Devices/{device.DeviceId}/stateCaptures/{captureId}", new { uri = "https://example.invalid/capture.tgz" });

        Assert.Equal(HttpStatusCode.Created, metricUpload.StatusCode);
        Assert.Equal(HttpStatusCode.Created, captureUpload.StatusCode);
        Assert.Equal(captureId, (await Json(update))["data"]["id"].Value<string>());
        // The bytes Core stored for each asset must match the uploaded bytes exactly.
        Assert.Equal(metricBytes, await UploadedAsync(device.Did, "metrics.zip"));
        Assert.Equal(captureBytes, await UploadedAsync(device.Did, "capture.tgz"));
    }

    [Fact]
    public async Task StateCaptureUpload_ForAnIdNeverCreated_Fails_AndNothingIsPushed()
    {
        var device = await (await TestDevice.CreateAsync(_fixture)).RegisteredAsync();

        // The capture id is random and was never created, so the upload has nothing to attach to.
        var response = await device.Client.PostAsync($"api/Devices/{device.DeviceId}/stateCaptures/{Guid.NewGuid()}", Form(new byte[] { 1, 2, 3 }, "x.tgz"));

        Assert.False(response.IsSuccessStatusCode);
        // No push from this device may exist, complete or not.
        Assert.DoesNotContain(_fixture.Core.Pushes.Values, p => p.Did == device.Did);
    }

    [Fact]
    public async Task OfficersOfTheConfiguration_V1AndV2_AndPreferencesReachTheStandIn()
    {
        var (userId, officer) = await CreateOfficerAsync();
        // The new officer's row id becomes the device's assigned operator.
        var device = await (await TestDevice.CreateAsync(_fixture, "v700", operatorId: userId)).RegisteredAsync();
        // Configuration ids are derived from the serial with StringUtils.ToGuid, the same GUID
        // found in the configuration XML.
        var configurationId = Utils.StringUtils.ToGuid(device.Serial);

        foreach (var version in new[] { "1.0", "2.0" })
        {
            // Both versions must list the officer, identified by the uuid rather than the row id.
            var officers = (JArray)(await Json(await device.Client.GetAsync($"api/Configurations/{configurationId}/officers?api-version={version}")))["data"];
            Assert.Contains(officers, o => Guid.Parse(o["guid"].Value<string>()) == officer);
        }

        var preferences = "{\"volume\":7}";
        // Preferences are addressed by the officer's uuid, the device kind v700 and the subType
        // "default".
        var put = await device.Client.PutAsync($"api/Officers/{officer}/preferences/v700/subType/default", new StringContent(preferences, Encoding.UTF8, "application/json"));

        await Json(put);
        // Core keys the posted preferences by the numeric userId; SingleOrDefault also fails if
        // more than one entry matched.
        var posted = _fixture.Core.OfficerPreferences.SingleOrDefault(p => p["userId"]?.ToString() == userId.ToString());
        Assert.NotNull(posted);
        Assert.Contains("volume", posted.ToJsonString());
    }

    [Fact]
    public async Task AgencyPublicKeyZip_AndConnectionInfo_ComeFromTheStandIn()
    {
        var device = await (await TestDevice.CreateAsync(_fixture)).RegisteredAsync();

        var pubkey = await device.Client.GetAsync("api/AgencyCertificates/pubkey");
        var info = await Json(await device.Client.GetAsync("api/connection-info"));

        // gridUri is passed through from Core unchanged.
        Assert.Equal(_fixture.Core.GridUri, info["gridUri"].Value<string>());
        Assert.Equal("application/zip", pubkey.Content.Headers.ContentType?.MediaType);
        // The pubkey response is a zip whose entry elPublicKey.pem must hold Core's key PEM,
        // compared after trimming whitespace.
        using var zip = new ZipArchive(await pubkey.Content.ReadAsStreamAsync());
        using var pem = new StreamReader(zip.GetEntry("elPublicKey.pem")!.Open());
        Assert.Equal(_fixture.Core.EcmsPublicKeyPem, (await pem.ReadToEndAsync()).Trim());
    }

    [Fact]
    public async Task CoreApi_ConfigurationByNumericId_AsTextAndAsDownload()
    {
        // No registration is needed, because the Core API addresses devices by the numeric
        // database RowId.
        var device = await TestDevice.CreateAsync(_fixture, "m500");
        using var client = _fixture.CoreApiClient();

        var text = await client.GetAsync($"api/Core/{device.RowId}/configuration");
        var download = await client.GetAsync($"api/Core/{device.RowId}/configuration/download");

        var xml = await text.Content.ReadAsStringAsync();
        Assert.True(text.IsSuccessStatusCode, $"{(int)text.StatusCode} {xml}");
        Assert.Contains(Utils.StringUtils.ToGuid(device.Serial).ToString(), xml, StringComparison.OrdinalIgnoreCase);
        Assert.Equal(HttpStatusCode.OK, download.StatusCode);
        // The download is named "{RowId}_config.xml"; for example, row 42 gives 42_config.xml.
        Assert.Equal($"{device.RowId}_config.xml", download.Content.Headers.ContentDisposition?.FileName?.Trim('"'));
        Assert.Contains(Utils.StringUtils.ToGuid(device.Serial).ToString(), await download.Content.ReadAsStringAsync(), StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public async Task CoreApi_CertificateDownload_HoldsTheDatabaseCa()
    {
        using var client = _fixture.CoreApiClient();
        var response = await client.GetAsync("api/Core/certificate/download");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("WGDeviceCA-chain.crt", response.Content.Headers.ContentDisposition?.FileName?.Trim('"'));
        var chain = new X509Certificate2Collection();
        // The response is a PEM chain; it passes if any certificate in it has the fixture CA's
        // thumbprint.
        chain.ImportFromPem(await response.Content.ReadAsStringAsync());
        Assert.Contains(chain, x => x.Thumbprint == _fixture.Ca.Thumbprint);
    }

    /// <summary>
    /// Builds a single multipart part named "data" that carries the bytes under the given file
    /// name.
    /// </summary>
    private static MultipartFormDataContent Form(byte[] bytes, string fileName) => new() { { new ByteArrayContent(bytes), "data", fileName } };

    /// <summary>
    /// Polls Core's pushes for up to ten seconds for a completed push from this Did that holds the
    /// named asset. It then returns the bytes from the file path Core stored for it.
    /// </summary>
    private async Task<byte[]> UploadedAsync(string did, string file)
    {
        var push = await _fixture.Core.WaitForAsync(s => s.Pushes.Values.FirstOrDefault(p => p.Did == did && p.Completed && p.Assets.ContainsKey(file)), TimeSpan.FromSeconds(10));
        Assert.NotNull(push);
        return await File.ReadAllBytesAsync(push.Assets[file].Path);
    }

    /// <summary>An active officer whose role has DownloadNewPolicy (permission 1).</summary>
    private static async Task<(long Id, Guid Uuid)> CreateOfficerAsync()
    {
        // The row id returned here is what the device's operator column and the preferences key
        // use. The uuid is what the officers endpoint reports as guid.
        var uuid = Guid.NewGuid();
        // The first 8 hex characters of the uuid keep usernames distinct between runs.
        var id = (long)await DeviceApiFixture.Sql("INSERT INTO pss_user (username, type, display_name, state, uuid, version) VALUES (@p0, 0, @p0, 0, @p1, 0) RETURNING id", "officer-" + uuid.ToString("N")[..8], uuid);
        var role = (long)await DeviceApiFixture.Sql("INSERT INTO pss_role (name, version) VALUES (@p0, 0) RETURNING id", "role-" + uuid.ToString("N")[..8]);
        // The role gets permission 1, and the officer is then linked to it through pss_user_roles.
        await DeviceApiFixture.Sql("INSERT INTO pss_role_permission (role_id, permission) VALUES (@p0, 1)", role);
        await DeviceApiFixture.Sql("INSERT INTO pss_user_roles (pss_user_id, pss_role_id) VALUES (@p0, @p1)", id, role);
        return (id, uuid);
    }
}
