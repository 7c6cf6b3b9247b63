/*
 * Carries a device's resolved primary host and port, DNS pair and optional secondary upload
 * server; primary values and DNS are fixed at construction while the secondary values stay
 * settable.
 */
namespace Minotor.Boundary.DeviceConfig;

public class NetworkSettings
{
    /// <summary>
    /// Leaves the secondary host, port and LTE flag null; only subclasses can pass them through the
    /// protected constructor.
    /// </summary>
    public NetworkSettings(string primaryHost, int primaryPort, DnsSettings dns)
    {
        PrimaryHost = primaryHost;
        PrimaryPort = primaryPort;
        Dns = dns;
    }

    protected NetworkSettings(string primaryHost, int primaryPort, DnsSettings dns, string secondaryHost,
        int? secondaryPort, bool? secondaryUploadServerLte)
    {
        PrimaryHost = primaryHost;
        PrimaryPort = primaryPort;
        SecondaryHost = secondaryHost;
        SecondaryPort = secondaryPort;
        SecondaryUploadServerLte = secondaryUploadServerLte;
        Dns = dns;
    }

    public string PrimaryHost { get; }
    public int PrimaryPort { get; }
    public string SecondaryHost { get; set; }
    public int? SecondaryPort { get; set; }
    public bool? SecondaryUploadServerLte { get; set; }
    public DnsSettings Dns { get; }
}

/// <summary>
/// A record, so two instances are equal when both server strings match.
/// </summary>
public record DnsSettings(string DnsServer1, string DnsServer2);
