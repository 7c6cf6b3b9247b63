/*
 * Fluent builder producing EF Core options for PssDbContext from a connection string and a
 * password.
 */
using Microsoft.EntityFrameworkCore;

namespace Minotor.Boundary.Data.Repositories;

public interface IPssDbContextOptionsBuilder
{
    IPssDbContextOptionsBuilder UseConnectionString(string value);

    IPssDbContextOptionsBuilder UsePassword(string value);

    DbContextOptions<PssDbContext> Build();
}
