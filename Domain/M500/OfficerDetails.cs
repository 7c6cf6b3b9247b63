/*
 * Officer identity and names fixed at construction, with a mutable supervisor flag, password,
 * badge and preferences.
 */
namespace Minotor.Boundary.Domain.M500;

public class OfficerDetails
{
    public OfficerDetails(Guid id, string name, string firstName, string lastName)
    {
        Id = id;
        Name = name;
        FirstName = firstName;
        LastName = lastName;
    }

    public Guid Id { get; }
    public string Name { get; }
    public string FirstName { get; }
    public string LastName { get; }

    /// <summary>
    /// Nullable, so null stays distinct from an explicit false.
    /// </summary>
    public bool? IsSupervisor { get; set; }
    public string Password { get; set; }
    public string BadgeId { get; set; }

    public OfficerPreference[] Preferences { get; set; }
}
