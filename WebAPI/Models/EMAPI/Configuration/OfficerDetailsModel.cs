/*
 * Officer record for device configuration; Password and BadgeId default to empty strings, and
 * Preferences is typed as object, so it has no fixed shape.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI.Configuration;

public class OfficerDetailsModel
{
    public string Guid { get; set; } = null!;

    public string Name { get; set; } = null!;

    public string FirstName { get; set; } = null!;

    public string LastName { get; set; } = null!;

    public bool IsSupervisor { get; set; }

    public string Password { get; set; } = string.Empty;

    public string BadgeId { get; set; } = string.Empty;

    public object Preferences { get; set; } = null!;
}
