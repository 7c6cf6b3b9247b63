/*
 * Reports whether a database connection can be opened right now.
 */
namespace Minotor.Boundary.Data.Repositories;

public interface IDatabaseProbe
{
    bool CanConnect();
}
