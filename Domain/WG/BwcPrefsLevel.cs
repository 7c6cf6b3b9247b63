namespace Minotor.Boundary.Domain.WG
{
    /// <summary>
    /// Written to the device XML by name.
    /// </summary>
    public enum BwcPrefsLevel
    {
        Low,
        Standard,
        High
    }
}
