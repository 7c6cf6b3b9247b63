/*
 * The two hash algorithms that can be named; MD5 is the default.
 */
namespace Minotor.Boundary.Domain.WG
{
    public enum HashType
    {
        MD5,
        SHA256
    }
}
