/*
 * Navigation links for a response: self, first, next, previous and last as strings, plus a related
 * link that carries its own Meta.
 */
namespace Minotor.Boundary.WebAPI.Models.M500
{
    public class Links
    {
        public string Self { get; set; }

        public string First { get; set; }

        public string Next { get; set; }

        public string Prev { get; set; }

        public string Last { get; set; }

        public RelatedLinks Related { get; set; }
    }
}
