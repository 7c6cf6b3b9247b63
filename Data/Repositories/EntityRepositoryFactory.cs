/*
 * Builds repositories that all share one PssDbContext, so SaveChangesAsync on any of them saves
 * changes tracked through all of them.
 */
using System.Linq;
using Minotor.Boundary.Data.Models;
using Microsoft.EntityFrameworkCore;

namespace Minotor.Boundary.Data.Repositories;

public class EntityRepositoryFactory
{
    private readonly PssDbContext _dbContext;

    public EntityRepositoryFactory(PssDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public virtual IEntityRepository<T> Create<T>() where T : RecordBase
    {
        // Finds the DbSet<T> by reflection over the context's public instance properties. Single
        // throws when the context has none, or more than one, of that type.
        var entities = (DbSet<T>)typeof(PssDbContext)
                .GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                .Single(x => x.PropertyType == typeof(DbSet<T>))
            .GetValue(_dbContext);
        return new EntityRepository<T>(_dbContext, entities);
    }

    public virtual IUserRepository CreateUserRepository() => new UserRepository(_dbContext);

    public virtual ISettingsRepository CreateSettingsRepository() => new SettingsRepository(_dbContext);

    public virtual IDeviceRepository CreateDeviceRepository() => new DeviceRepository(_dbContext);
}
