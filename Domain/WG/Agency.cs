/*
 * Holds an agency's Guid identity, which can be set only at construction or in an object
 * initializer.
 */
namespace Minotor.Boundary.Domain.WG
{
    public class Agency
    {
        public Agency(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; init; }
    }
}
