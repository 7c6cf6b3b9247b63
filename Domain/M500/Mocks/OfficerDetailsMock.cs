/*
 * Test officer fixtures: a fixed list of ten officers, built once in a static field. Each has a
 * random Guid, a display name made from its first and last names, the same password and one sample
 * preference. Get returns a new array on each call, so changing that array leaves the stored list
 * untouched. The officer objects themselves are shared, so changes to their properties are visible
 * to every caller.
 */
namespace Minotor.Boundary.Domain.M500.Mocks;

public class OfficerDetailsMock : OfficerDetails
{
    /// <summary>
    /// The base Name is the first and last names joined by one space: "A" and "B" give "A B".
    /// </summary>
    public OfficerDetailsMock(string firstName, string lastName, bool isSupervisor, string badgeId)
        : base(Guid.NewGuid(), $"{firstName} {lastName}", firstName, lastName)
    {
        IsSupervisor = isSupervisor;

        Password = "password";

        BadgeId = badgeId;

        Preferences = new OfficerPreference[] { new OfficerPreference("test preference", "test value") };
    }

    /// <summary>
    /// Built once per process, so the Guids stay stable across calls within a run but differ
    /// between runs.
    /// </summary>
    private readonly static IList<OfficerDetailsMock> Mocks = new[]
    {
        new OfficerDetailsMock("John", "Doe", true,  "Badge-001"),
        new OfficerDetailsMock("Ed", "Shiran", false , "Badge-002"),
        new OfficerDetailsMock("Don", "Carvalone" , true,  "Badge-003"),
        new OfficerDetailsMock("William", "Shakespear" , true,  "Badge-004"),
        new OfficerDetailsMock("Jurgen", "Klopp" , true,  "Badge-005"),
        new OfficerDetailsMock("Pep", "Guardiolla" , false, "Badge-006"),
        new OfficerDetailsMock("Leo", "Messi" , true,  "Badge-007"),
        new OfficerDetailsMock("Noddy", "Holder" , true,  "Badge-008"),
        new OfficerDetailsMock("Usain", "Bolt" , false,  "Badge-009"),
        new OfficerDetailsMock("Ariana", "Grande" , false, "Badge-0010")

    };
    /// <summary>
    /// Cast to the base type, then copied into a fresh array.
    /// </summary>
    public static IList<OfficerDetails> Get() => Mocks.Cast<OfficerDetails>().ToArray();

    /// <summary>
    /// Take clamps the count: 15 returns all ten, and 0 or a negative count returns an empty array.
    /// </summary>
    public static IList<OfficerDetails> GetFirst(int count)  => Get().Take(count).ToArray();

}
