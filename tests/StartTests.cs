/*
 * Integration tests that start the Boundary web host through the shared fixture's factory and
 * check its HTTP surface: the health time, logging setup in test mode, error responses, rejection
 * of an unknown API version and the Swagger document. Most tests create a fresh client from the
 * shared factory. One test derives its own factory with extra settings and disposes it, so those
 * settings stay out of the shared host.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Minotor.Boundary.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Minotor.Boundary.Tests;

/// <summary>
/// xUnit hands every class in this collection the same fixture instance and does not run those
/// classes in parallel.
/// </summary>
[Collection(BoundaryCollection.Name)]
public class StartTests
{
    private readonly BoundaryFixture _fixture;

    public StartTests(BoundaryFixture fixture)
    {
        _fixture = fixture;
    }

    [Fact]
    public async Task Health_AnswersWithTheCurrentUtcTime()
    {
        var response = await _fixture.Factory.CreateClient().GetAsync("/health");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var time = JObject.Parse(await response.Content.ReadAsStringAsync())["time"].Value<DateTime>();
        // ToUniversalTime normalises the parsed value. A time 30 seconds old passes, while any
        // future time gives a negative difference and fails.
        Assert.InRange(DateTime.UtcNow - time.ToUniversalTime(), TimeSpan.Zero, TimeSpan.FromMinutes(1));
    }

    [Fact]
    public async Task TestModeWithALoggingDirectory_LogsAtTheGivenLevel()
    {
        // Disposing the derived factory at the end of the test shuts down the host it built.
        await using var factory = _fixture.Factory.WithWebHostBuilder(builder =>
        {
            builder.UseSetting("logging", Path.GetTempPath());
            builder.UseSetting("test-mode", "true");
            builder.UseSetting("log-level", "Debug");
        });
        // Replaces the handler's callback with a no-op for this derived host only.
        factory.Services.GetRequiredService<IApplicationErrorHandler>().HandleError = _ => { };

        // Resolving the logger from the host's own container checks that the log-level setting
        // reached the logging configuration.
        Assert.True(factory.Services.GetRequiredService<ILogger<StartTests>>().IsEnabled(LogLevel.Debug));
    }

    [Fact]
    public async Task UnhandledException_EndsInTheErrorProblemResponse()
    {
        var client = _fixture.Factory.CreateClient();

        var thrown = await client.GetAsync("/api/errors/throw");
        var httpResponseException = await client.GetAsync("/api/errors/throwHttpResponseException");

        Assert.Equal(HttpStatusCode.InternalServerError, thrown.StatusCode);
        Assert.Equal("application/problem+json", thrown.Content.Headers.ContentType?.MediaType);
        // For this endpoint only the status is checked, not the content type.
        Assert.Equal(HttpStatusCode.InternalServerError, httpResponseException.StatusCode);
    }

    [Fact]
    public async Task UnsupportedApiVersion_AnswersInTheMiddlewareShape()
    {
        var response = await _fixture.Factory.CreateClient().GetAsync("/api/errors/throw?api-version=9.0");

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        var error = JObject.Parse(await response.Content.ReadAsStringAsync())["error"];
        Assert.Equal("UnsupportedApiVersion", error["code"].Value<string>());
        Assert.False(string.IsNullOrEmpty(error["message"].Value<string>()));
    }

    [Fact]
    public async Task SwaggerDocument_ForV1_IsServed()
    {
        var response = await _fixture.Factory.CreateClient().GetAsync("/swagger/v1/swagger.json");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // Only checks that the JSON text contains a paths key, not its contents.
        Assert.Contains("\"paths\"", await response.Content.ReadAsStringAsync());
    }
}
