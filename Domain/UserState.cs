/*
 * User lifecycle states stored as a short: Active 0, Disabled 1, Deleted 2.
 */
namespace Minotor.Boundary.Domain
{
    public enum UserState : short
    {
        Active = 0,
        Disabled = 1,
        Deleted = 2
    }
}
