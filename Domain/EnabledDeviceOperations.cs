namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// The device operations the Core server allows; both are off until the grid accepts.
    /// </summary>
    public class EnabledDeviceOperations
    {
        public bool ConfigurationUpdate { get; set; }

        public bool FirmwareUpgrade { get; set; }
    }
}
