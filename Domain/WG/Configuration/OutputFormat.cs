namespace Minotor.Boundary.Domain.WG.Configuration;

/// <summary>
/// Written by member name, the same strings the stored GPS format uses.
/// </summary>
public enum OutputFormat
{
    WGS_84,
    DEG_MIN_SEC,
    GPS
}
