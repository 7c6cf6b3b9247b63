namespace Minotor.Boundary.DeviceConfig
{
    /// <summary>
    /// The builder the factory hands out, taking any family's profile.
    /// </summary>
    public interface INetworkSettingsBuilder : INetworkSettingsBuilder<DeviceProfileWGConfig>
    {
    }
}
