namespace Minotor.Boundary.WG
{
    /// <summary>
    /// What a device session is allowed to do, taken at the moment it was built
    /// </summary>
    public class DeviceSessionPolicy
    {
        public DeviceSessionPolicy(bool configurationDownloadAllowed)
        {
            ConfigurationDownloadAllowed = configurationDownloadAllowed;
        }

        public bool ConfigurationDownloadAllowed { get; }
    }
}
