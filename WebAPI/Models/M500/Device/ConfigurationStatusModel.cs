/*
 * Carries a device's configuration content revision, which may be null.
 */
namespace Minotor.Boundary.WebAPI.Models.M500.Device
{
    public class ConfigurationStatusModel
    {
        public string? ContentRevision { get; set; }
    }
}
