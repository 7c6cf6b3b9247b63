namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// Settings provided by the Core server on grid accept; one shared instance, filled in place.
    /// </summary>
    public class GeneralSettings
    {
        public RfidReaderConfig RfidConfig { get; set; }

        public string VehicleAdminPasswordMD5Hash { get; set; }

        public string ParGroupKey { get; set; }
    }
}
