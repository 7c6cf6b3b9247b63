/*
 * Maps an HTTP scheme to its WebSocket counterpart, ignoring case, so "HTTPS" gives "wss".
 */
using System;

namespace Minotor.Boundary.Utils
{
    public static class UriUtils
    {
        public static string ConvertToWebsocketSchema(string scheme)
        {
            if (string.Equals(scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
                return Uri.UriSchemeWss;
            if (string.Equals(scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase))
                return Uri.UriSchemeWs;
            // Schemes that are already WebSocket schemes pass through lower-cased, so "WSS" gives
            // "wss".
            if (string.Equals(scheme, Uri.UriSchemeWss, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(scheme, Uri.UriSchemeWs, StringComparison.OrdinalIgnoreCase))
                return scheme.ToLowerInvariant();

            // Any other scheme, null included, throws.
            throw new ArgumentException($"Scheme '{scheme}' has no WebSocket counterpart", nameof(scheme));
        }
    }
}
