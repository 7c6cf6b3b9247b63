/*
 * Network settings for a vehicle device, adding its network profile and its location and streaming
 * flags to the base primary, secondary and DNS values.
 */
namespace Minotor.Boundary.DeviceConfig.Vehicles;

public class VehicleNetworkSettings : NetworkSettings
{
    /// <summary>
    /// Leaves the secondary host, port and LTE flag null.
    /// </summary>
    public VehicleNetworkSettings(
        string primaryHost,
        int primaryPort,
        DnsSettings dns,
        VehicleNetworkProfile vehicleNetworkProfile,
        bool locationEnabled,
        bool streamingEnabled)
        : base(primaryHost, primaryPort, dns)
    {
        VehicleNetworkProfile = vehicleNetworkProfile;
        LocationEnabled = locationEnabled;
        StreamingEnabled = streamingEnabled;
    }

    /// <summary>
    /// Forwards the secondary values to the protected base constructor;
    /// VehicleNetworkSettingsBuilder always uses this overload, even when they are null.
    /// </summary>
    public VehicleNetworkSettings(
        string primaryHost,
        int primaryPort,
        DnsSettings dns,
        VehicleNetworkProfile vehicleNetworkProfile,
        bool locationEnabled,
        bool streamingEnabled,
        string secondaryHost,
        int? secondaryPort,
        bool? secondaryUploadServerLte
    ) : base(primaryHost, primaryPort, dns, secondaryHost, secondaryPort, secondaryUploadServerLte)
    {
        VehicleNetworkProfile = vehicleNetworkProfile;
        LocationEnabled = locationEnabled;
        StreamingEnabled = streamingEnabled;
    }

    public VehicleNetworkProfile VehicleNetworkProfile { get; }

    public bool LocationEnabled { get; }

    public bool StreamingEnabled { get; }
}
