namespace Minotor.Boundary.Domain.WG.Configuration;

/// <summary>
/// Written by member name; mapped by name from the stored VmaSecurityMode.
/// </summary>
public enum ServerSecurityMode
{
    Normal,
    Strict
}
