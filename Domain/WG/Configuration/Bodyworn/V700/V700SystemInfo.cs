namespace Minotor.Boundary.Domain.WG.Configuration.Bodyworn.V700;

/// <summary>
/// The V700 uses the shared system info elements only.
/// </summary>
public class V700SystemInfo : SystemInfo
{
}
