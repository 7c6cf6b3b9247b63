namespace Minotor.Boundary.Domain
{
    /// <summary>
    /// Mirrored by name in Domain.WG.Configuration.ServerSecurityMode.
    /// </summary>
    public enum VmaSecurityMode
    {
        Normal,
        Strict
    }
}
