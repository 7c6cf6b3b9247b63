/*
 * Security switch with an optional strictness mode, null when unset.
 */
namespace Minotor.Boundary.Domain
{
    public class VmaSecurityConfig
    {
        public bool Enabled { get; set; }

        public VmaSecurityMode? ClientStrictness { get; set; }
    }
}
