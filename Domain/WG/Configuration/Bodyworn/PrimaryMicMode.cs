namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn;

/// <summary>
/// Written by member name.
/// </summary>
public enum PrimaryMicMode
{
    Both,
    Activist,
    Officer
}
