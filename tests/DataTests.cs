/*
 * Tests that share one BoundaryFixture through the Boundary collection, so a single Core server
 * host and Boundary serve every test here. The job tests insert linked rows with raw SQL and read
 * them back through the program's probe, repositories and DatabaseConfigurator, resolved from
 * Boundary's service container. The rule tests build PostgreSQL and SQL Server connection strings
 * directly and compare Build with BuildSanitised. Fresh GUIDs keep each test's rows apart from
 * earlier runs and other tests. Nothing here deletes the rows it inserts.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Minotor.Boundary.Clients.Messages;
using Minotor.Boundary.Data.Repositories;
using Minotor.Boundary.Domain;
using Minotor.Boundary.WebAPI.Database;
using Npgsql;
using Xunit;
using static Minotor.Boundary.Clients.Messages.AcceptMessage;

namespace Minotor.Boundary.Tests;

/// <summary>
/// Joining the collection gives this class the shared fixture, and xUnit does not run tests of one
/// collection in parallel with each other.
/// </summary>
[Collection(BoundaryCollection.Name)]
public class DataTests
{
    private readonly BoundaryFixture _fixture;

    public DataTests(BoundaryFixture fixture)
    {
        _fixture = fixture;
    }

    // ---- Jobs: the database configured from the stand-in's ACCEPT, read through the program's repositories ----

    [Fact]
    public async Task AcceptConfiguredDatabase_ProbeIsReachable_AndRepositoriesReturnInsertedRows()
    {
        // The rows are inserted before any repository call, so the reads below only need them to
        // exist, not to be the only rows.
        var rows = await InsertRowsAsync();
        // The settings repository is expected to return the lowest-id row, which is the one
        // SeedOnceAsync creates or fills in.
        var firstSettingsAgency = (Guid)await ScalarAsync("SELECT agency_id FROM settings ORDER BY id LIMIT 1");

        // The scope is disposed at the end of the test, along with whatever it resolved.
        using var scope = _fixture.Services.CreateScope();
        var services = scope.ServiceProvider;

        Assert.True(services.GetRequiredService<IDatabaseProbe>().CanConnect());
        // The fixture routes the error handler's exit requests into ExitCodes, so this checks that
        // exit code 5 was never asked for during start or probing.
        Assert.DoesNotContain(5, _fixture.ExitCodes);

        // The device is looked up by its long_id, and the asserts that follow need its profile,
        // assigned operator and the operator's preferences loaded with it.
        var device = await services.GetRequiredService<IDeviceRepository>().GetDeviceAsync(rows.Did);
        Assert.Equal(rows.DeviceId, device.Id);
        Assert.Equal(rows.ProfileUuid, device.DeviceProfile.Uuid);
        Assert.Equal("{\"svx\":{}}", device.DeviceProfile.Configuration);
        Assert.Equal(rows.OfficerId, device.AssignedOperator.Id);
        Assert.Equal("{\"prefs\":1}", device.AssignedOperator.OfficerPreferences.Data);

        // Only the user linked to the principal whose role holds the permission comes back.
        var users = await services.GetRequiredService<IUserRepository>()
            .GetByPrincipalAndPermissionAsync(rows.PrincipalUuid, Permission.DownloadNewPolicy);
        // Both the officer and the other user are linked to the principal, but only the officer's
        // role holds DownloadNewPolicy, so exactly one user comes back. The principal's own user
        // row has no role at all.
        var user = Assert.Single(users);
        Assert.Equal(rows.OfficerId, user.Id);
        Assert.Equal("{\"prefs\":1}", user.OfficerPreferences.Data);

        var settings = await services.GetRequiredService<ISettingsRepository>().GetAsync();
        Assert.Equal(firstSettingsAgency, settings.AgencyId);
    }

    [Fact]
    public async Task Configure_WithJdbcStringAndNoPort_ReachesTheDatabase()
    {
        var rows = await InsertRowsAsync();
        // This is a new configurator whose constructor dependencies come from the app's container,
        // so configuring it here leaves the options of the running app untouched.
        var configurator = ActivatorUtilities.CreateInstance<DatabaseConfigurator>(_fixture.Services);

        configurator.Configure(new WorkerConfig
        {
            DbType = DatabaseType.PostgreSql,
            DbPassword = "pss",
            JdbcConnectionString = "jdbc:postgresql://127.0.0.1:5432/pss?user=pss&ssl=false"
        });

        // The context is built straight from the configurator's options, bypassing dependency
        // injection. The JDBC URL has no port and no password, so this reaching the database shows
        // the default port and DbPassword were applied.
        using var context = new PssDbContext(configurator.DbContextOptions);
        Assert.True(new DatabaseProbe(context, NullLogger<DatabaseProbe>.Instance).CanConnect());
        var device = await new DeviceRepository(context).GetDeviceAsync(rows.Did);
        Assert.Equal(rows.ProfileUuid, device.DeviceProfile.Uuid);
    }

    [Fact]
    public void Configure_WithUnsupportedDatabaseType_ThrowsAndLeavesNoOptions()
    {
        var configurator = ActivatorUtilities.CreateInstance<DatabaseConfigurator>(_fixture.Services);

        // A value of 99 matches no DatabaseType member, so no builder can be chosen and the
        // numeric value appears in the message.
        var ex = Assert.Throws<DataIntegrityException>(() => configurator.Configure(new WorkerConfig
        {
            DbType = (DatabaseType)99, DbHost = "127.0.0.1", DbPort = "5432", DbPassword = "pss"
        }));

        Assert.Equal("Unable to build connection string for database type: 99", ex.Message);
        // A failed Configure leaves DbContextOptions null rather than half-built.
        Assert.Null(configurator.DbContextOptions);
    }

    [Fact]
    public void Configure_AdoStringWithItsOwnPassword_KeepsIt_AndOtherwiseAddsDbPassword()
    {
        var configurator = ActivatorUtilities.CreateInstance<DatabaseConfigurator>(_fixture.Services);
        // This local helper reconfigures the same instance on each call and reads the resulting
        // password back through Npgsql's own parser.
        string ConnectionString(string ado)
        {
            configurator.Configure(new WorkerConfig { DbType = DatabaseType.PostgreSql, DbPassword = "fromConfig", AdoConnectionString = ado });
            using var context = new PssDbContext(configurator.DbContextOptions);
            return new NpgsqlConnectionStringBuilder(context.Database.GetConnectionString()).Password;
        }

        Assert.Equal("own", ConnectionString("Host=127.0.0.1;Database=pss;Username=pss;Password=own"));
        Assert.Equal("fromConfig", ConnectionString("Host=127.0.0.1;Database=pss;Username=pss"));
    }

    // ---- Rules: the connection-string builders ----

    [Fact]
    public void PostgreSQL_Jdbc_IsConvertedToAdo_WithDecodedValuesMappedKeysAndItsOwnPassword()
    {
        // A JDBC URL overrides UseHost, UsePort and UsePassword. The URL's query values are
        // percent-decoded, so p%26s%3Dx becomes p&s=x. The key user maps to Username and
        // currentSchema to Search Path, while ssl does not appear in the output at all.
        var builder = new PostgreSQLConnectionStringBuilder()
            .UseHost("ignored").UsePort(1).UsePassword("fromConfig")
            .UseJdbcConnectionString("jdbc:postgresql://db.example:6543/pssdb?user=u&password=p%26s%3Dx&currentSchema=s1&ssl=true");

        Assert.Equal("Host=db.example;Port=6543;Database=pssdb;Username=u;Password=p&s=x;Search Path=s1;", builder.Build());
        Assert.Equal("Host=db.example;Port=6543;Database=pssdb;Username=u;Search Path=s1;", builder.BuildSanitised());
    }

    [Fact]
    public void PostgreSQL_JdbcWithoutPortOrPassword_Uses5432AndTheGivenPassword()
    {
        // When the URL has no port, 5432 is used. When it has no password, the given one is
        // appended. No user in the URL means no Username key is written.
        var builder = new PostgreSQLConnectionStringBuilder()
            .UsePassword("pw").UseJdbcConnectionString("jdbc:postgresql://db.example/pss");

        Assert.Equal("Host=db.example;Port=5432;Database=pss;Password=pw;", builder.Build());
        Assert.Equal("Host=db.example;Port=5432;Database=pss;", builder.BuildSanitised());
    }

    [Fact]
    public void PostgreSQL_JdbcWithoutPrefix_Throws()
    {
        // The missing jdbc: prefix is only detected when Build is called, not when the string is
        // set.
        var builder = new PostgreSQLConnectionStringBuilder().UseJdbcConnectionString("postgresql://db.example/pss");

        Assert.Throws<DataIntegrityException>(() => builder.Build());
    }

    [Fact]
    public void PostgreSQL_SettingsForm_DefaultsToPort9432_TakesUsePort_AndNeverCarriesThePassword()
    {
        // With neither a JDBC nor an ADO string, the host and port are joined as "h:9432" inside
        // Host. Database and Username are always pss, and the given password is left out.
        var builder = new PostgreSQLConnectionStringBuilder().UseHost("h").UsePassword("pw");
        Assert.Equal("Host=h:9432;Database=pss;Username=pss", builder.Build());

        builder.UsePort(5433);
        Assert.Equal("Host=h:5433;Database=pss;Username=pss", builder.Build());
    }

    [Fact]
    public void Ado_TakesPrecedence_KeepsItsOwnPassword_AndSanitisedDropsPasswordAndPwd()
    {
        // An ADO string wins over both the JDBC string and UseHost, and is returned verbatim when
        // it has a password. BuildSanitised rebuilds it with a trailing semicolon and without the
        // Password key.
        var withPassword = new PostgreSQLConnectionStringBuilder().UseHost("h").UsePassword("fromConfig")
            .UseJdbcConnectionString("jdbc:postgresql://other/pss")
            .UseAdoConnectionString("Host=a;Password=own;Database=d");
        Assert.Equal("Host=a;Password=own;Database=d", withPassword.Build());
        Assert.Equal("Host=a;Database=d;", withPassword.BuildSanitised());

        // For SQL Server, PWD counts as a password key just as Password does, so fromConfig is not
        // added.
        var withPwd = new SQLServerConnectionStringBuilder().UsePassword("fromConfig")
            .UseAdoConnectionString("Server=s;PWD=own;");
        Assert.Equal("Server=s;PWD=own;", withPwd.Build());
        Assert.Equal("Server=s;", withPwd.BuildSanitised());

        // An ADO string without a password gets ";Password=pw;" appended to it.
        var withoutPassword = new PostgreSQLConnectionStringBuilder().UsePassword("pw").UseAdoConnectionString("Host=a;Database=d");
        Assert.Equal("Host=a;Database=d;Password=pw;", withoutPassword.Build());
        Assert.Equal("Host=a;Database=d;", withoutPassword.BuildSanitised());
    }

    [Fact]
    public void SqlServer_Jdbc_IsConvertedToAdo_DroppingUnknownKeys_AndSanitisedHasNoPassword()
    {
        // SQL Server JDBC properties are separated by semicolons, and host:port becomes
        // "Server=host,port". Keys the builder does not know, such as
        // sendStringParametersAsUnicode, are dropped, while encrypt is kept.
        var builder = new SQLServerConnectionStringBuilder()
            .UseJdbcConnectionString("jdbc:sqlserver://sql.example:1444;databaseName=pss;user=sa;password=secret;encrypt=true;sendStringParametersAsUnicode=false");

        Assert.Equal("Server=sql.example,1444;Database=pss;User Id=sa;Password=secret;Encrypt=true;", builder.Build());
        Assert.Equal("Server=sql.example,1444;Database=pss;User Id=sa;Encrypt=true;", builder.BuildSanitised());
    }

    [Fact]
    public void SqlServer_PortHandling_JdbcDefaults1433_AndSettingsFormUsesPort()
    {
        // With no port in the URL, 1433 is used for SQL Server.
        var jdbc = new SQLServerConnectionStringBuilder().UsePassword("pw").UseJdbcConnectionString("jdbc:sqlserver://sql.example;databaseName=pss");
        Assert.Equal("Server=sql.example,1433;Database=pss;Password=pw;", jdbc.Build());

        // The SQL Server settings form defaults to 1433, where PostgreSQL's defaults to 9432, and
        // it also omits the password.
        var settings = new SQLServerConnectionStringBuilder().UseHost("h").UsePassword("pw");
        Assert.Equal("Server=h,1433;Database=pss;User Id=pss", settings.Build());
        settings.UsePort(1500);
        Assert.Equal("Server=h,1500;Database=pss;User Id=pss", settings.Build());
    }

    // ---- Helpers ----

    private record Rows(string Did, long DeviceId, Guid ProfileUuid, long OfficerId, Guid PrincipalUuid);

    /// <summary>
    /// A profile, a principal, an officer linked to it with a DownloadNewPolicy role and preferences,
    /// a second linked user whose role lacks the permission, and a device assigned to the officer.
    /// </summary>
    private async Task<Rows> InsertRowsAsync()
    {
        // The prefixed random long_id keeps these devices from colliding with any others already
        // in the table.
        var did = "data-" + Guid.NewGuid().ToString("N");
        var profileUuid = Guid.NewGuid();
        var principalUuid = Guid.NewGuid();

        // The profile configuration inserted here is the exact JSON the device test later expects
        // to read back.
        long profileId = (long)await ScalarAsync(
            "INSERT INTO device_profile (family, global_version, name, priority, uuid, configuration, version) " +
            "VALUES (0, 1, 'data-test', 0, @u, '{\"svx\":{}}', 0) RETURNING id", ("u", profileUuid));
        // The principal is itself a pss_user row, linked to the other two through
        // pss_user_principals.
        long principalId = await InsertUserAsync(principalUuid);
        long officerId = await InsertUserAsync(Guid.NewGuid());
        long otherId = await InsertUserAsync(Guid.NewGuid());
        long grantingRole = await InsertRoleAsync(Permission.DownloadNewPolicy);
        long otherRole = await InsertRoleAsync(Permission.VIEW_DEVICE_USERS_AND_GROUPS);

        // The three inserts are sent as one batch. ExecuteAsync runs them through the scalar
        // helper and ignores the result.
        await ExecuteAsync(
            "INSERT INTO pss_user_principals (user_id, principal_id) VALUES (@o, @p), (@x, @p);" +
            "INSERT INTO pss_user_roles (pss_user_id, pss_role_id) VALUES (@o, @r1), (@x, @r2);" +
            "INSERT INTO officer_preferences (pss_user_id, version, data) VALUES (@o, 0, '{\"prefs\":1}')",
            ("o", officerId), ("p", principalId), ("x", otherId), ("r1", grantingRole), ("r2", otherRole));

        // A device_type of 21 matches the svx entry of TestDevice.Kinds, consistent with the
        // profile's svx member.
        long deviceId = (long)await ScalarAsync(
            "INSERT INTO device (long_id, short_id, deleted, device_type, firmware_auto_upgrade_enabled, assignment_state, " +
            "device_profile_id, assigned_operator_id, version) VALUES (@d, 'S1', 0, 21, false, 1, @p, @o, 0) RETURNING id",
            ("d", did), ("p", profileId), ("o", officerId));

        return new Rows(did, deviceId, profileUuid, officerId, principalUuid);
    }

    /// <summary>
    /// Deriving username and display_name from the user's UUID keeps them distinct for each call.
    /// </summary>
    private async Task<long> InsertUserAsync(Guid uuid) => (long)await ScalarAsync(
        "INSERT INTO pss_user (username, type, display_name, state, uuid, version) VALUES (@n, 0, @n, 0, @u, 0) RETURNING id",
        ("n", "data-" + uuid.ToString("N")), ("u", uuid));

    private async Task<long> InsertRoleAsync(Permission permission)
    {
        // Each call inserts a new role row under the same name, so the returned id, not the name,
        // is what identifies it.
        long roleId = (long)await ScalarAsync("INSERT INTO pss_role (name, version) VALUES ('data-test', 0) RETURNING id");
        // The permission is stored as its short enum value.
        await ExecuteAsync("INSERT INTO pss_role_permission (role_id, permission) VALUES (@r, @p)", ("r", roleId), ("p", (short)permission));
        return roleId;
    }

    private static Task<object> ScalarAsync(string sql, params (string Name, object Value)[] parameters) =>
        BoundaryFixture.ScalarAsync(sql, parameters);

    /// <summary>
    /// This helper is only for statements whose scalar result is of no interest.
    /// </summary>
    private Task ExecuteAsync(string sql, params (string Name, object Value)[] parameters) => ScalarAsync(sql, parameters);
}
