namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// The firmware columns of the settings row, mapped by name.
    /// </summary>
    public class FirmwareSettings
    {
        public bool FirmwareAutoUpgradeEnabled { get; set; }

        public bool VehicleAutoUpgradeEnabled { get; set; }
    }
}
