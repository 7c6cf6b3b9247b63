/*
 * Agency identity: a Guid set by the constructor and changeable only during object initialization.
 */
namespace Minotor.Boundary.Domain.M500;

public class Agency
{
    public Agency(Guid id)
    {
        this.Id = id;
    }

    public Guid Id { get; init; }
}
