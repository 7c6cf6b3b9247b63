/*
 * Stores a per-request timeout in the request's options under a single static key and reads it
 * back.
 */
using System;
using System.Net.Http;

namespace Minotor.Boundary.Clients
{
    /// <summary>
    /// Per-request timeout, kept in the request options and applied by TimeoutHandler.
    /// </summary>
    public static class HttpRequestMessageExtensions
    {
        private static readonly HttpRequestOptionsKey<TimeSpan?> TimeoutKey = new HttpRequestOptionsKey<TimeSpan?>("RequestTimeout");

        public static void SetTimeout(this HttpRequestMessage request, TimeSpan timeout)
        {
            request.Options.Set(TimeoutKey, timeout);
        }

        public static TimeSpan? GetTimeout(this HttpRequestMessage request)
        {
            // Returns null, not zero, when no timeout was set, so the caller's own default
            // applies.
            return request.Options.TryGetValue(TimeoutKey, out var timeout) ? timeout : null;
        }
    }
}
