/*
 * Tells a single user from a group, stored as a short.
 */
namespace Minotor.Boundary.Domain
{
    public enum UserType : short
    {
        User = 0,
        Group = 1
    }
}
