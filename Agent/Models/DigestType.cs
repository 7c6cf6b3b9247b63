/*
 * Hash algorithm names for a digest, with MD5 as the zero value.
 */
namespace Minotor.Boundary.Agent.Models
{
    public enum DigestType
    {
        MD5,
        SHA_256
    }
}
