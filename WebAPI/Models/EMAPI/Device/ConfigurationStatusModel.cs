/*
 * Reports a configuration content revision, which may be null.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.Device;

public class ConfigurationStatusModel
{
    public string? ContentRevision { get; set; }
}
