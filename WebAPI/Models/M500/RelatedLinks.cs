/*
 * A related link: its href plus an attached Meta block.
 */
namespace Minotor.Boundary.WebAPI.Models.M500
{
    public class RelatedLinks
    {
        public string Href { get; set; }

        public Meta Meta { get; set; }

    }
}
