using System.Text;
using Minotor.Boundary.WebAPI.Models.EMAPI;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Minotor.Boundary.WebAPI.Middleware;

/// <summary>
/// Exist to transform the API version errors to make them compatible with the EMAPI error response format.
/// These errors occur early in the pipeline (before the control is passed to MVC framework to match a route),
/// so the exception middleware never get's a chance to transform these errors to the EMAPI error response format.
/// </summary>
public class ApiVersionErrorMiddleware
{
    // These are the API versioning errors (supplied by .NET)
    private static readonly HashSet<string> ApiVersionErrorCodes = new(StringComparer.OrdinalIgnoreCase)
    {
        "UnsupportedApiVersion",
        "InvalidApiVersion",
        "AmbiguousApiVersion",
        "UnspecifiedApiVersion"
    };

    /// <summary>
    /// Null fields are dropped and names are camel-cased so the body matches the EMAPI error shape.
    /// </summary>
    private static readonly JsonSerializerSettings JsonSettings = new()
    {
        NullValueHandling = NullValueHandling.Ignore,
        ContractResolver = new CamelCasePropertyNamesContractResolver()
    };

    private readonly RequestDelegate _next;

    public ApiVersionErrorMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    /// <summary>
    /// Versioning errors are only expected when the api-version query parameter is present; other
    /// requests pass straight through, without buffering.
    /// </summary>
    public async Task InvokeAsync(HttpContext context)
    {
        // Only intercept when an api-version query param was provided.
        if (!context.Request.Query.ContainsKey("api-version"))
        {
            await _next(context);
            return;
        }

        // The real response stream is kept so it can be restored, and it receives the buffered
        // body at the end.
        var originalBodyStream = context.Response.Body;
        using var responseBody = new MemoryStream();

        try
        {
            // The response is buffered so that a 400 body can be read and replaced before anything
            // reaches the client.
            context.Response.Body = responseBody;

            await _next(context);

            // An API versioning error (e.g. UnsupportedApiVersion) is a failure resulting
            // from a user sending us a bad request. This falls under response 400
            // (Bad Request)
            if (context.Response?.StatusCode is 400 && !context.Response.HasStarted)
            {
                // Read response body
                responseBody.Seek(0, SeekOrigin.Begin);
                // leaveOpen keeps the buffer usable; it is written to again or copied out later.
                using var reader = new StreamReader(responseBody, leaveOpen: true);
                var responseText = await reader.ReadToEndAsync();

                if (TryTransformApiVersionError(responseText, out var transformedError))
                {
                    // Write transformed response
                    string jsonResponse = JsonConvert.SerializeObject(transformedError, JsonSettings);
                    // Any Content-Length set for the old body would not match the new one, so it
                    // is cleared.
                    context.Response.ContentLength = default;
                    context.Response.ContentType = "application/json";
                    // The old body is dropped before writing, so no part of it stays after a
                    // shorter replacement.
                    responseBody.SetLength(0);
                    // UTF-8 without a byte order mark, so the body starts directly with the JSON.
                    await using var writer = new StreamWriter(responseBody, new UTF8Encoding(false), leaveOpen: true);
                    await writer.WriteAsync(jsonResponse);
                    await writer.FlushAsync();
                }
            }

            // Copy response back to original stream
            responseBody.Seek(0, SeekOrigin.Begin);
            // Every intercepted request takes this copy, including ones that were not rewritten;
            // without it the client would get an empty body.
            await responseBody.CopyToAsync(originalBodyStream);
        }
        finally
        {
            // Restored even when an exception occurs, so later components never write into the
            // disposed buffer.
            context.Response.Body = originalBodyStream;
        }
    }

    /// <summary>
    /// Returns true only for a JSON object whose "code" is one of the known versioning errors.
    /// Empty bodies, non-JSON bodies and other codes leave the response as it was.
    /// </summary>
    private static bool TryTransformApiVersionError(
        string responseText,
        out ApiVersionUnsupportedResponse? errorResponse)
    {
        errorResponse = null;

        if (string.IsNullOrWhiteSpace(responseText))
        {
            return false;
        }

        try
        {
            // Parse throws JsonReaderException on text that is not JSON or not an object, and that
            // exception is caught below.
            var json = Newtonsoft.Json.Linq.JObject.Parse(responseText);
            var code = json["code"]?.ToString();
            var detail = json["detail"]?.ToString();

            if (!string.IsNullOrEmpty(code) && ApiVersionErrorCodes.Contains(code))
            {
                errorResponse = new ApiVersionUnsupportedResponse
                {
                    Error = new ErrorDetail
                    {
                        Code = code,
                        Message = string.IsNullOrEmpty(detail) ? "An API versioning error occurred." : detail
                    }
                };
                return true;
            }
        }
        catch (JsonReaderException)
        {
            return false;
        }

        return false;
    }
}
