/*
 * Builds on BoundaryFixture to run Boundary on real TLS Kestrel listeners. Before the base start,
 * it makes a self-signed CA, stores it in the certificate tables and reads the first settings
 * row's agency id. TestDevice uses the fixture to insert profile and device rows, issue a client
 * certificate whose CN is the device serial, and open an EMAPI client sending the agency id as
 * tenant header. After registration, the returned deviceId forms the path for later posts.
 * StatusAtCoreAsync polls the Core host's recorded statuses, keyed by the device's long_id, until
 * a predicate holds.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CoreServer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Minotor.Boundary.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Minotor.Boundary.Tests;

/// <summary>
/// Boundary on real loopback Kestrel listeners (CoreApi and EMAPI, TLS, device certificates checked
/// against the database's VmsCerts CA rows), with the agency check enforced, against the stand-in.
/// </summary>
public class DeviceApiFixture : BoundaryFixture
{
    /// <summary>
    /// Both ports are chosen when the fixture is constructed, before Configure passes them to
    /// Boundary's settings.
    /// </summary>
    public int EmapiPort { get; } = FreePort();
    public int CoreApiPort { get; } = FreePort();
    public X509Certificate2 Ca { get; private set; }
    public Guid AgencyId { get; private set; }
    public long BasestationId { get; private set; }
    private long _caRowId;

    /// <summary>
    /// The CA and its rows are created before base.InitializeAsync, which is what starts Boundary,
    /// so the certificate row already exists when Boundary runs.
    /// </summary>
    public override async Task InitializeAsync()
    {
        using (var key = RSA.Create(2048))
        {
            var request = new CertificateRequest("CN=DeviceApiTests CA " + Guid.NewGuid().ToString("N"), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Marking the certificate as a CA, with the extension critical, lets it sign the
            // device certificates issued below.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            // The validity starts a day back, so the certificate is valid right away, and it runs
            // for a year ahead. CreateSelfSigned returns it together with its private key, which
            // IssueDeviceCertificate needs for signing.
            Ca = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        }

        await SeedAsync();
        // This is the same first settings row that seeding guarantees. Its agency id goes out as
        // the tenant header on every EMAPI client.
        AgencyId = (Guid)await Sql("SELECT agency_id FROM settings ORDER BY id LIMIT 1");
        // The row stores the CA's DER bytes. Its id is kept so DisposeAsync can delete exactly
        // this row.
        _caRowId = (long)await Sql("INSERT INTO certificate (certificate, created_date, expiry_date, private_key_id, version) VALUES (@p0, now(), now() + interval '1 year', 1, 0) RETURNING id", Ca.RawData);
        await Sql("INSERT INTO certificate_type_mapping (certificate_id, certificate_type) VALUES (@p0, 0)", _caRowId);

        await base.InitializeAsync();
    }

    /// <summary>
    /// Base InitializeAsync calls this inside WithWebHostBuilder after setting the Core host's
    /// address, so these settings are added alongside it.
    /// </summary>
    protected override void Configure(IWebHostBuilder builder)
    {
        builder.UseSetting("CoreApi:Port", CoreApiPort.ToString());
        builder.UseSetting("EMAPI:Port", EmapiPort.ToString());
        builder.UseSetting("EMAPI:AgencyIdEnforced", "true");
        builder.UseSetting("ValidateDeviceCertificate", "true");
    }

    /// <summary>On real Kestrel listeners, so TLS and client certificates are in play.</summary>
    protected override void Start()
    {
        // Unlike the base Start, which uses the in-memory server, this binds real sockets on the
        // configured ports.
        Factory.UseKestrel();
        Factory.StartServer();
    }

    public override async Task DisposeAsync()
    {
        // Boundary and the Core host are stopped first, so the CA row is only removed once nothing
        // is running against it.
        await base.DisposeAsync();
        await Sql("DELETE FROM certificate WHERE id = @p0", _caRowId);
    }

    /// <summary>A device certificate issued by the test CA: CN = serial, clientAuth usage.</summary>
    public X509Certificate2 IssueDeviceCertificate(string serial)
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=" + serial, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.2") }, false));
        // The serial is 12 random bytes. Clearing the top bit keeps it positive when encoded as a
        // DER integer, which X.509 requires of serial numbers.
        var serialBytes = RandomNumberGenerator.GetBytes(12);
        serialBytes[0] &= 0x7f;
        // The certificate is signed with the CA's private key and is valid from a day back to a
        // month ahead.
        using var issued = request.Create(Ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddMonths(1), serialBytes);
        // Round trip through PKCS#12 so the TLS stack gets a certificate with a usable private key.
        return X509CertificateLoader.LoadPkcs12(issued.CopyWithPrivateKey(key).Export(X509ContentType.Pkcs12), null);
    }

    /// <summary>A client on the EMAPI listener presenting the certificate (none when null).</summary>
    public HttpClient EmapiClient(X509Certificate2 certificate)
    {
        // Manual mode makes the handler present only the certificates added to ClientCertificates.
        // The callback accepts whatever certificate the loopback listener presents.
        var handler = new HttpClientHandler
        {
            ClientCertificateOptions = ClientCertificateOption.Manual,
            ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator,
        };
        if (certificate != null) handler.ClientCertificates.Add(certificate);
        var client = new HttpClient(handler) { BaseAddress = new Uri($"https://127.0.0.1:{EmapiPort}/"), Timeout = TimeSpan.FromSeconds(20) };
        // Every request carries the fixture's agency id, which the EMAPI agency check is enabled
        // to look at.
        client.DefaultRequestHeaders.Add("X-WG-Tenant-Id", AgencyId.ToString());
        return client;
    }

    /// <summary>
    /// Unlike EmapiClient, this client presents no client certificate and sends no tenant header.
    /// </summary>
    public HttpClient CoreApiClient() => new(new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator })
    {
        BaseAddress = new Uri($"https://127.0.0.1:{CoreApiPort}/"), Timeout = TimeSpan.FromSeconds(20),
    };

    /// <summary>
    /// Binding to port 0 lets the OS choose a free loopback port. The listener is stopped straight
    /// away, so Kestrel can bind that port later.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

[CollectionDefinition(Name)]
public class DeviceApiCollection : ICollectionFixture<DeviceApiFixture>
{
    public const string Name = "DeviceApi";
}

/// <summary>A device played by the test: its database rows, certificate and EMAPI client.</summary>
public class TestDevice
{
    // DeviceType name → (AuditDeviceType stored in device.device_type, profile JSON member, profile
    // settings a profile must have: body-worn devices need a primary mic mode).
    public static readonly Dictionary<string, (short AuditType, string Profile, string Settings)> Kinds = new()
    {
        ["m500"] = (16, "m500", ""), ["v700"] = (17, "v700", "\"primaryMicMode\":\"Both\""),
        ["m500e"] = (20, "m500e", ""), ["svx"] = (21, "svx", "\"primaryMicMode\":\"Both\""),
    };

    /// <summary>
    /// Serial serves as the certificate CN, short_id and serial_number. Did is the device's
    /// long_id, and also the key the Core host uses for its status records.
    /// </summary>
    public string Kind, Serial, Did;
    public long RowId, ProfileId;
    public HttpClient Client;
    public Guid DeviceId;

    public static async Task<TestDevice> CreateAsync(DeviceApiFixture fixture, string kind = "v700", long? operatorId = null, long? firmwareTargetId = null)
    {
        // The serial is "API" plus the first 20 hex digits of a GUID in upper case, giving 23
        // characters.
        var device = new TestDevice { Kind = kind, Serial = "API" + Guid.NewGuid().ToString("N")[..20].ToUpperInvariant(), Did = "did-" + Guid.NewGuid() };
        // The profile JSON is built from Kinds. For v700 it is {"v700":{"primaryMicMode":"Both"}},
        // and for m500 it is {"m500":{}}.
        device.ProfileId = (long)await DeviceApiFixture.Sql(
            "INSERT INTO device_profile (family, global_version, name, priority, uuid, configuration, version) VALUES (0, 1, @p0, 0, gen_random_uuid(), @p1, 0) RETURNING id",
            "profile " + device.Serial, "{\"" + Kinds[kind].Profile + "\":{" + Kinds[kind].Settings + "}}");
        // Only the vehicle kinds get a network profile row. All others store NULL.
        object networkProfile = DBNull.Value;
        if (kind is "m500" or "m500e")
            networkProfile = (long)await DeviceApiFixture.Sql(
                "INSERT INTO vehicle_network_profile (wireless_radio_type, lan_dhcp_enabled, uuid, version) VALUES (0, true, gen_random_uuid(), 0) RETURNING id");
        // @p1 fills both short_id and serial_number. The casts to object let a missing operator or
        // firmware target become DBNull.Value, which ?? could not otherwise combine with long?.
        device.RowId = (long)await DeviceApiFixture.Sql(
            @"INSERT INTO device (long_id, short_id, deleted, device_type, firmware_auto_upgrade_enabled, assignment_state, device_profile_id, assigned_operator_id, serial_number, firmware_auto_upgrade_target_id, vehicle_network_profile_id, version)
              VALUES (@p0, @p1, 0, @p2, false, 0, @p3, @p4, @p1, @p5, @p6, 0) RETURNING id",
            device.Did, device.Serial, Kinds[kind].AuditType, device.ProfileId, (object)operatorId ?? DBNull.Value, (object)firmwareTargetId ?? DBNull.Value, networkProfile);
        device.Client = fixture.EmapiClient(fixture.IssueDeviceCertificate(device.Serial));
        return device;
    }

    /// <summary>
    /// The response is returned unchecked, so tests can assert on failures. The
    /// deviceConfigurationId is derived from the serial, so it comes out the same for the same
    /// serial.
    /// </summary>
    public Task<HttpResponseMessage> RegisterAsync() => Client.PostAsJsonAsync("api/Devices", new
    {
        serialNumber = Serial, deviceType = Kind, friendlyName = "test " + Serial, firmwareVersion = "1.0.0", configVersion = "0",
        deviceConfigurationId = Utils.StringUtils.ToGuid(Serial).ToString(),
    });

    /// <summary>Registers and keeps the deviceId; fails the test when registration fails.</summary>
    public async Task<TestDevice> RegisteredAsync()
    {
        var response = await RegisterAsync();
        var body = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, $"register: {(int)response.StatusCode} {body}");
        // DeviceId is set only here, so RegisteredAsync must run before PostAsync builds its path.
        DeviceId = Guid.Parse(ParseJson(body)["data"]["deviceId"].Value<string>());
        return this;
    }

    /// <summary>Parses without turning date strings into DateTime values.</summary>
    public static JObject ParseJson(string json) =>
        JObject.Load(new Newtonsoft.Json.JsonTextReader(new StringReader(json)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None });

    public Task<HttpResponseMessage> PostAsync(string path, object body) => Client.PostAsJsonAsync($"api/Devices/{DeviceId}/{path}", body);

    /// <summary>
    /// This polls for up to ten seconds. Returning null means the device has no status yet or the
    /// predicate is not met, so WaitForAsync keeps waiting.
    /// </summary>
    public async Task<JObject> StatusAtCoreAsync(DeviceApiFixture fixture, Func<JObject, bool> until) =>
        await fixture.Core.WaitForAsync(s =>
        {
            if (!s.DeviceStatuses.TryGetValue(Did, out var merged)) return null;
            JObject status;
            // Serialization runs under a lock on the stored object, and the predicate then works
            // on a separate parsed copy.
            lock (merged) status = JObject.Parse(merged.ToJsonString());
            return until(status) ? status : null;
        }, TimeSpan.FromSeconds(10));
}
