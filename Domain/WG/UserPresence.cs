/*
 * Whether a user is present or absent; Unknown is the zero default.
 */
namespace Minotor.Boundary.Domain.WG
{
    public enum UserPresence
    {
        Unknown,
        Present,
        Absent
    }
}
