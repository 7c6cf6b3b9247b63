/*
 * Paging links for the response envelope; each may be null, while Related carries an href with its
 * own Meta.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI;

public class Links
{
    public string? Self { get; set; }

    public string? First { get; set; }

    public string? Next { get; set; }

    public string? Prev { get; set; }

    public string? Last { get; set; }

    public RelatedLinks Related { get; set; } = null!;
}
