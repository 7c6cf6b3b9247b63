namespace Minotor.Boundary.Domain.WG
{
    /// <summary>
    /// The WG device kinds; the names travel on the wire (agent device types, hardware revision "WG-{name}").
    /// </summary>
    public enum DeviceType
    {
        Unknown,
        m500,
        m500WP,
        m500e,
        v300,
        v700,
        svx,
        IpCamera,
        M500Ecam
    }
}
