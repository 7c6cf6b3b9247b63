/*
 * Builds device configuration XML from database rows through the BoundaryFixture's own service
 * provider instead of over HTTP. Each test inserts a device profile, a vehicle network or Wi-Fi
 * profile, an operator and a device with SQL, tagged with a random 12-hex suffix so that rows from
 * tests sharing the database stay distinct. GetXmlAsync then runs IDeviceConfigProvider,
 * IDeviceConfigMutator and IDeviceMessageMutator in one scope, and the tests assert on substrings
 * of the resulting text. Revision checks use the provider's revision call and rely on its
 * three-second cache.
 */
using Microsoft.Extensions.DependencyInjection;
using Minotor.Boundary.DeviceConfig;
using Minotor.Boundary.Domain;
using Minotor.Boundary.Domain.WG;
using Minotor.Boundary.Services.WG.Mutators;
using Minotor.Boundary.WebAPI.Mutators;
using Xunit;

namespace Minotor.Boundary.Tests;

/// <summary>
/// Device configuration XML built from database rows through the program's own services.
/// </summary>
[Collection(BoundaryCollection.Name)]
public class DeviceConfigTests(BoundaryFixture fixture)
{
    /// <summary>Each kind takes its own mapping profile; the XML carries its rows' values.</summary>
    [Theory]
    [InlineData("m500", "<IpAddress>10.1.2.3</IpAddress>")]
    [InlineData("m500e", "<IpAddress>10.1.2.3</IpAddress>")]
    [InlineData("v700", "<SSID>ssid-{0}</SSID><Password>secret-key</Password>")]
    [InlineData("svx", "<SSID>ssid-{0}</SSID><Password>secret-key</Password>")]
    public async Task Configuration_of_each_kind_carries_its_rows(string kind, string network)
    {
        // An event tag the profile selects (an option list) and a retention certificate the profile's devices must trust.
        var field = "field-" + Guid.NewGuid().ToString("N")[..12];
        // The custom field is a mandatory event tag with a 15-second timeout and one critical
        // option, o1. Its name and label carry the random suffix so the XML assertions below find
        // this test's field.
        await ScalarAsync("INSERT INTO custom_field (type, field_type, name, list_position, display_name, mandatory, timeout, is_event_tag, is_event_category, config, deleted, version) "
            + "VALUES (4, 0, @n, 7, @l, true, 15, true, false, @c, false, 0)",
            ("n", field), ("l", "label-" + field), ("c", "{\"values\":[{\"id\":\"o1\",\"labels\":{\"en\":\"option-" + field + "\"},\"critical\":true}]}"));
        using var key = System.Security.Cryptography.RSA.Create(2048);
        var der = new System.Security.Cryptography.X509Certificates.CertificateRequest("CN=" + field, key, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddDays(1)).RawData;
        // The self-signed certificate's DER bytes are stored, and mapping type 1 makes it one of
        // the retention certificates the configuration must trust.
        var certificateId = await ScalarAsync("INSERT INTO certificate (certificate, created_date, expiry_date, version) VALUES (@c, now(), now() + interval '1 day', 0) RETURNING id", ("c", der));
        await ScalarAsync("INSERT INTO certificate_type_mapping (certificate_id, certificate_type) VALUES (@i, 1)", ("i", certificateId));
        // These are declared outside the try so that the assertions run after the certificate row
        // has been deleted.
        string xml, tag, retained;
        // The finally block deletes the certificate even when building the XML fails, so it does
        // not stay among the retention certificates that other tests read.
        try
        {
            (var did, tag) = await CreateDeviceAsync(kind, Profile(kind, "\"preEventRecording\":30,\"recReminderAlerts\":-1,\"selectedEventTags\":[\"" + field + "\"]"));
            xml = await GetXmlAsync(did, PasswordVersion.V1);
            // The provider takes the first retention certificate; another test's may be first.
            retained = (string)await ScalarAsync("SELECT string_agg(encode(c.certificate, 'base64'), '|') FROM certificate c JOIN certificate_type_mapping m ON m.certificate_id = c.id WHERE m.certificate_type = 1 AND c.withdrawn_date IS NULL");
        }
        finally { await ScalarAsync("DELETE FROM certificate WHERE id = @i", ("i", certificateId)); }
        // The agency id comes from the first settings row, the same row the configuration is
        // expected to use.
        var agency = (Guid)await ScalarAsync("SELECT agency_id FROM settings ORDER BY id LIMIT 1");

        Assert.Contains("<SystemConfig", xml);
        Assert.Contains($"<ConfigName>profile-{tag}</ConfigName>", xml);
        Assert.Contains($"<AgencyId>{agency}</AgencyId>", xml);
        Assert.Contains($"<DeviceId>short-{tag}</DeviceId>", xml);
        // Kinds starting with m500 get the vehicle network's LAN address; the others get the Wi-Fi
        // network's SSID (with this tag) and key.
        Assert.Contains(string.Format(network, tag), xml);
        // preEventRecording of 30 appears as "30s".
        Assert.Contains("<PreEvent>30s</PreEvent>", xml);
        // recReminderAlerts of -1 must give an empty PeriodicAlert. The self-closing form is
        // rewritten first so either serialization passes.
        Assert.Contains("<PeriodicAlert></PeriodicAlert>", xml.Replace("<PeriodicAlert />", "<PeriodicAlert></PeriodicAlert>"));
        Assert.Contains($"officer-{tag}", xml);
        Assert.Contains($"<eti ord=\"0\" req=\"true\" visible=\"true\" fld=\"{field}\"><prompt timeout=\"15\">label-{field}</prompt>", xml);
        Assert.Contains($"<ai ord=\"0\" critical=\"true\" def=\"false\"><cap>option-{field}</cap></ai>", xml);
        // Line breaks are removed because a PEM body is wrapped over several lines.
        var flat = xml.Replace("\n", "").Replace("\r", "");
        Assert.Contains("<TrustAnchorCertificate>-----BEGIN CERTIFICATE-----", flat);
        // PostgreSQL's base64 encoding also wraps lines, so those breaks are removed. The test
        // cannot know which retention certificate came first, so any one of the aggregated bodies
        // may match.
        Assert.Contains(retained.Replace("\n", "").Split('|'), body => flat.Contains(body));
    }

    [Fact]
    public async Task Revision_changes_when_the_profile_changes()
    {
        var (did, tag) = await CreateDeviceAsync("v700", Profile("v700", "\"preEventRecording\":30"));
        var before = await RevisionAsync(did);
        Assert.Contains($"<ContentsRevision>{before}</ContentsRevision>", await GetXmlAsync(did, PasswordVersion.V1));

        // The profile is found by its tagged name, and only preEventRecording changes, from 30 to
        // 60.
        await ScalarAsync("UPDATE device_profile SET configuration = @c WHERE name = @n", ("c", Profile("v700", "\"preEventRecording\":60")), ("n", "profile-" + tag));
        await Task.Delay(3200); // the revision is cached three seconds
        var after = await RevisionAsync(did);
        Assert.NotEqual(before, after);
        // The new revision must match both the revision call and the ContentsRevision element in
        // the XML.
        Assert.Contains($"<ContentsRevision>{after}</ContentsRevision>", await GetXmlAsync(did, PasswordVersion.V1));
    }

    [Fact]
    public async Task Json_overrides_add_attributes_and_append_nodes()
    {
        // Two overrides: the first adds the attributes of the given element to SystemInfo, the
        // second appends the given node after ConfigName.
        var overrides = "{\"xml\":[{\"xPath\":\"/SystemConfig/SystemInfo\",\"action\":\"AddAttributes\",\"xml\":\"<x extra=\\\"yes\\\"/>\"},"
            + "{\"xPath\":\"/SystemConfig/ConfigName\",\"action\":\"AppendNode\",\"xml\":\"<Added>1</Added>\"}]}";
        // The overrides are serialized once more, so jsonOverrides holds them as a JSON string,
        // next to an empty m500 section.
        var json = "{\"m500\":{},\"jsonOverrides\":" + System.Text.Json.JsonSerializer.Serialize(overrides) + "}";
        var (did, tag) = await CreateDeviceAsync("m500", json);
        var xml = await GetXmlAsync(did, PasswordVersion.V1);

        Assert.Contains("<SystemInfo extra=\"yes\">", xml);
        Assert.Contains($"<ConfigName>profile-{tag}</ConfigName><Added>1</Added>", xml);
    }

    [Fact]
    public async Task V1_sends_the_md5_hash_and_V2_the_salt_and_hash_in_hex()
    {
        var (did, _) = await CreateDeviceAsync("m500", Profile("m500", ""));
        // V1 must carry the MD5 hash exactly as GeneralSettings exposes it.
        var md5 = fixture.Services.GetRequiredService<GeneralSettings>().VehicleAdminPasswordMD5Hash;
        Assert.Contains($"<AdminPassword>{md5}</AdminPassword>", await GetXmlAsync(did, PasswordVersion.V1));

        var parts = ((string)await ScalarAsync("SELECT device_security_admin_password_hashed FROM settings ORDER BY id LIMIT 1")).Split(':');
        static string Hex(string b64) => Convert.ToHexString(Convert.FromBase64String(b64)).ToLowerInvariant();
        var v2 = await GetXmlAsync(did, PasswordVersion.V2);
        // In V2, the 4th and 5th colon-separated parts are each converted from Base64 to lowercase
        // hex and joined as "salt:hash".
        Assert.Contains($"<AdminPassword>{Hex(parts[3])}:{Hex(parts[4])}</AdminPassword>", v2);
        // The V2 output must not contain the V1 hash anywhere.
        Assert.DoesNotContain(md5, v2);
    }

    /// <summary>
    /// Wraps members in a section named by the kind. For example, Profile("v700",
    /// "\"preEventRecording\":30") gives {"v700":{"primaryMicMode":"Both","preEventRecording":30}},
    /// and an empty members string leaves only primaryMicMode.
    /// </summary>
    private static string Profile(string kind, string members)
        => "{\"" + kind + "\":{\"primaryMicMode\":\"Both\"" + (members == "" ? "" : "," + members) + "}}";

    private async Task<string> RevisionAsync(string did)
    {
        // A fresh scope per call resolves scoped services the way a request would; the revision is
        // always asked for PasswordVersion.V1.
        using var scope = fixture.Services.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IDeviceConfigProvider>().GetDeviceConfigRevisionAsync(did, PasswordVersion.V1);
    }

    private async Task<string> GetXmlAsync(string did, PasswordVersion pv)
    {
        using var scope = fixture.Services.CreateScope();
        // The provider builds the configuration model for the Did, the mutator converts it to the
        // WG form for the password version, and the message mutator serializes that form to text.
        var config = await scope.ServiceProvider.GetRequiredService<IDeviceConfigProvider>().GetDeviceConfigAsync(did, pv);
        var wg = scope.ServiceProvider.GetRequiredService<IDeviceConfigMutator>().Convert(config, pv);
        return scope.ServiceProvider.GetRequiredService<IDeviceMessageMutator>().ConvertWGDeviceConfigurationToString(wg);
    }

    /// <summary>
    /// These are the device_type column values the tests write for each kind; a kind missing here
    /// throws KeyNotFoundException in CreateDeviceAsync.
    /// </summary>
    private static readonly Dictionary<string, int> DeviceTypes = new() { ["m500"] = 16, ["v700"] = 17, ["m500e"] = 20, ["svx"] = 21 };

    /// <summary>A profile, an operator, the device (with a vehicle network profile or a Wi-Fi profile by kind).</summary>
    private async Task<(string Did, string Tag)> CreateDeviceAsync(string kind, string profileJson)
    {
        var tag = Guid.NewGuid().ToString("N")[..12];
        var profileId = await ScalarAsync("INSERT INTO device_profile (family, global_version, name, priority, uuid, configuration, version) VALUES (0, 0, @n, 0, @u, @c, 0) RETURNING id",
            ("n", "profile-" + tag), ("u", Guid.NewGuid()), ("c", profileJson));
        // DBNull.Value makes whichever profile column a kind does not use SQL NULL.
        object vnp = DBNull.Value, wifi = DBNull.Value;
        if (kind.StartsWith("m500"))
            vnp = await ScalarAsync("INSERT INTO vehicle_network_profile (wireless_radio_type, lan_dhcp_enabled, lanipaddress, lan_gateway, lan_network_mask, uuid, version) VALUES (0, false, '10.1.2.3', '10.1.2.1', '255.255.255.0', @u, 0) RETURNING id", ("u", Guid.NewGuid()));
        else
        {
            wifi = await ScalarAsync("INSERT INTO wifi_profile (name, uuid, enable_live_streaming, enable_wifi_download, streaming_server_enabled, version) VALUES (@n, @u, false, true, false, 0) RETURNING id", ("n", "wifi-" + tag), ("u", Guid.NewGuid()));
            // The SSID is stored as UTF-8 bytes, with the key text "secret-key" that the Wi-Fi
            // kinds' XML must show.
            await ScalarAsync("INSERT INTO wifi_profile_network (wifi_profile_id, idx, ssid, security, key_type, key_text, ignore24xx_mhz, ignore5xxx_mhz) VALUES (@w, 0, @s, 2, 5, 'secret-key', false, false)",
                ("w", wifi), ("s", System.Text.Encoding.UTF8.GetBytes("ssid-" + tag)));
        }
        // The operator's username "officer-{tag}" is checked for in the XML.
        var officer = await ScalarAsync("INSERT INTO pss_user (username, type, display_name, state, uuid, version) VALUES (@u, 0, @u, 0, @id, 0) RETURNING id", ("u", "officer-" + tag), ("id", Guid.NewGuid()));
        var did = "did-" + tag;
        // The device has assignment_state 1 and is linked to the profile, the operator and
        // whichever network profile was created. Its short_id appears in the XML as DeviceId.
        await ScalarAsync("INSERT INTO device (long_id, short_id, serial_number, deleted, device_type, firmware_auto_upgrade_enabled, assignment_state, assigned_operator_id, device_profile_id, vehicle_network_profile_id, wifi_profile_id, version) "
            + "VALUES (@d, @s, @sn, 0, @t, false, 1, @o, @p, @v, @w, 0)",
            ("d", did), ("s", "short-" + tag), ("sn", "sn-" + tag), ("t", (short)DeviceTypes[kind]), ("o", officer), ("p", profileId), ("v", vnp), ("w", wifi));
        return (did, tag);
    }

    /// <summary>
    /// Forwards the named parameter tuples to BoundaryFixture.ScalarAsync, returning the first
    /// column of the first row, such as an id from RETURNING.
    /// </summary>
    private static Task<object> ScalarAsync(string sql, params (string Name, object Value)[] parameters) =>
        BoundaryFixture.ScalarAsync(sql, parameters);
}
