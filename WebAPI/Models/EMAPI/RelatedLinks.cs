/*
 * Related link with a nullable href and its own Meta block.
 */
namespace Minotor.Boundary.WebAPI.Models.EMAPI;

public class RelatedLinks
{
    public string? Href { get; set; }

    public Meta Meta { get; set; } = null!;
}
