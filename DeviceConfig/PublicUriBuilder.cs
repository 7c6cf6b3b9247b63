/*
 * Builds the URIs devices use to reach the service: an upload URI from a host and port, falling
 * back to the stored public address, and a streaming URI whose scheme is converted through
 * UriUtils. Both read settings from ISettingsProvider on each call that needs them.
 */
using System;
using System.Threading.Tasks;
using Minotor.Boundary.Utils;
using Microsoft.Extensions.Logging;

namespace Minotor.Boundary.DeviceConfig;

public class PublicUriBuilder(
    ISettingsProvider settingsProvider,
    ILogger<PublicUriBuilder> logger
)
    : IPublicUriBuilder
{
    public async Task<Uri> BuildEmapiUriAsync(string host, int? port)
    {
        Settings settings = await settingsProvider.GetSettingsAsync();

        // A whitespace host, null port or port 0 all count as unset and return the stored public
        // URI unchanged; host h with port 443 gives an https URI for h on port 443.
        if (string.IsNullOrWhiteSpace(host) || port == null || port == 0)
        {
            var emapiUri = settings.EmapiServerPublicUri;
            if (emapiUri != null)
            {
                return emapiUri;
            }

            logger.LogError("No public address found for boundary service instance");
            throw new DataIntegrityException("No public address found for boundary service instance")
            {
                ErrorKey = "errorBoundaryServiceConfigGenerationNoPublicAddress"
            };
        }

        // Port is known to be set here, so the cast only unwraps it.
        return new Uri($"https://{host}:{(int)port}");
    }

    public async Task<Uri> BuildStreamingUriAsync(string uri)
    {
        var baseUri = new Uri(uri, UriKind.RelativeOrAbsolute);

        // An absolute, non-loopback address keeps its host, port, path and query; only the scheme
        // is converted, and settings are not read.
        if (baseUri != null && baseUri.IsAbsoluteUri && !baseUri.IsLoopback)
        {
            return new UriBuilder(
                    UriUtils.ConvertToWebsocketSchema(baseUri.Scheme),
                    baseUri.Host,
                    baseUri.Port,
                    baseUri.AbsolutePath,
                    baseUri.Query
                )
                .Uri;
        }

        var settings = await settingsProvider.GetSettingsAsync();
        var publicUri = settings.DeviceServerPublicUri;
        if (publicUri == null)
        {
            throw new DataIntegrityException("Failed to build streaming URI as there is no device public URI");
        }

        var baseWsUri = new UriBuilder(
                UriUtils.ConvertToWebsocketSchema(publicUri.Scheme),
                publicUri.Host,
                publicUri.Port
            )
            .Uri;

        // An absolute loopback address keeps only its path and query, so a loopback input with
        // path /live and query x=1 becomes /live?x=1 on the public host and port; a relative input
        // resolves against that base.
        return baseUri.IsAbsoluteUri
            ? new Uri(baseWsUri, baseUri.PathAndQuery)
            : new Uri(baseWsUri, baseUri);
    }
}
