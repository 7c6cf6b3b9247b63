/*
 * Shared base for per-profile network builders: a subclass implements the typed BuildAsync and
 * reuses the public URI and DNS helpers, overriding them where its profile adds fields.
 */
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;

namespace Minotor.Boundary.DeviceConfig;

public abstract class NetworkSettingsBuilderBase<T>(IPublicUriBuilder publicUriBuilder)
    : INetworkSettingsBuilder, INetworkSettingsBuilder<DeviceProfileWGConfig>
    where T : DeviceProfileWGConfig
{
    /// <summary>
    /// Casts to T, so a profile of another subclass throws InvalidCastException instead of reaching
    /// the typed overload.
    /// </summary>
    public Task<NetworkSettings> BuildAsync(DeviceRecord deviceRecord, DeviceProfileWGConfig deviceProfileConfig) =>
        BuildAsync(deviceRecord, (T)deviceProfileConfig);

    public abstract Task<NetworkSettings> BuildAsync(DeviceRecord deviceRecord, T deviceProfileConfig);

    protected virtual Task<System.Uri> BuildPublicUriAsync(T deviceProfileConfig) =>
        publicUriBuilder.BuildEmapiUriAsync(deviceProfileConfig.UploadServer, deviceProfileConfig.UploadServerPort);

    /// <summary>
    /// A null or empty DnsServer falls back to a fixed primary default; the secondary comes from
    /// the overridable GetSecondaryDnsServer, which here always returns its own fixed default.
    /// </summary>
    protected virtual DnsSettings BuildDnsSettings(T deviceProfileConfig) =>
        new(
            string.IsNullOrEmpty(deviceProfileConfig.DnsServer) ? "8.8.8.8" : deviceProfileConfig.DnsServer,
            GetSecondaryDnsServer(deviceProfileConfig)
        );

    protected virtual string GetSecondaryDnsServer(T deviceProfileConfig) =>
        "8.8.4.4";
}
