/*
 * Middleware that logs each request's path and headers at trace level, then passes the request on
 * unchanged. UseRequestLogging adds it to the pipeline, where it sees only the requests that reach
 * its position.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace Minotor.Boundary.WebAPI.Middleware
{
    public class RequestLoggingMiddleware
    {
        /// <summary>
        /// Matched without regard to case; their values are logged as *** instead of their content.
        /// </summary>
        private static readonly string[] SensitiveHeaderNames = { "Authorization", "Proxy-Authorization", "Cookie" };

        private readonly RequestDelegate _next;
        private readonly ILogger<RequestLoggingMiddleware> _logger;

        public RequestLoggingMiddleware(RequestDelegate next, ILogger<RequestLoggingMiddleware> logger)
        {
            _next = next;
            _logger = logger;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            _logger.LogTrace($"Request: {context.Request.Path}; Headers: {FormatHeaders(context.Request.Headers)}");
            await _next.Invoke(context);
        }

        private static string FormatHeaders(IHeaderDictionary headers)
        {
            // Headers Host: a and Cookie: b give [{"Host": "a"}, {"Cookie": "***"}]; a header with
            // several values shows them comma-joined.
            var joinedHeaders = string.Join(", ", headers.Select(x => $"{{\"{x.Key}\": \"{FormatHeaderValue(x.Key, x.Value)}\"}}"));
            return $"[{joinedHeaders}]";
        }

        private static string FormatHeaderValue(string key, StringValues value)
        {
            return SensitiveHeaderNames.Contains(key, StringComparer.OrdinalIgnoreCase) ? "***" : value.ToString();
        }
    }

    public static class RequestLoggingMiddlewareExtensions
    {
        public static IApplicationBuilder UseRequestLogging(this IApplicationBuilder builder)
        {
            return builder.UseMiddleware<RequestLoggingMiddleware>();
        }
    }
}
