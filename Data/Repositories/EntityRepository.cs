/*
 * Generic repository over one DbSet of a shared DbContext. Create, update and delete calls only
 * change the context's tracked state; nothing reaches the database until SaveChangesAsync. Lookups
 * by Id use SingleOrDefault, and lookups by predicate use FirstOrDefault. Update and delete first
 * detach any tracked instance with the same Id, so a caller's separate copy can be attached
 * without clashing with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

namespace Minotor.Boundary.Data.Repositories;

public class EntityRepository<T> : IEntityRepository<T> where T : RecordBase
{
    private readonly DbContext _context;
    private readonly DbSet<T> _entities;

    public EntityRepository(DbContext context, DbSet<T> entities)
    {
        _context = context;
        _entities = entities;
    }

    public async Task<T> CreateAsync(T entity) => (await _entities.AddAsync(entity)).Entity;

    public Task CreateAsync(IEnumerable<T> entities) => _entities.AddRangeAsync(entities);

    public Task<bool> ExistsAsync(Expression<Func<T, bool>> predicate) => _entities.AnyAsync(predicate);

    public virtual Task<IEnumerable<T>> GetAsync(Expression<Func<T, bool>> predicate = null)
    {
        // A null predicate matches every row. The query is not run here but when the result is
        // enumerated, which happens synchronously.
        return Task.FromResult(_entities.Where(predicate ?? (_ => true)).AsEnumerable());
    }

    public Task<T> GetAsync(long id, params Expression<Func<T, object>>[] includes)
    {
        // With no include expressions this queries the plain set.
        return WithIncludes(includes).SingleOrDefaultAsync(x => x.Id == id);
    }

    public Task<T> GetAsync(long id, Func<IQueryable<T>, IIncludableQueryable<T, object>> configureIncludes)
    {
        return configureIncludes(_entities).SingleOrDefaultAsync(x => x.Id == id);
    }

    public async Task<T> FindAsync(Expression<Func<T, bool>> predicate, params Expression<Func<T, object>>[] includes)
    {
        return await WithIncludes(includes).FirstOrDefaultAsync(predicate);
    }

    public Task<T> FindAsync(Expression<Func<T, bool>> predicate, Func<IQueryable<T>, IIncludableQueryable<T, object>> configureIncludes)
    {
        return configureIncludes(_entities).FirstOrDefaultAsync(predicate);
    }

    public Task<T> UpdateAsync(T entity)
    {
        // Local searches only entities already tracked by the context, without a database query.
        T stale = _entities.Local.SingleOrDefault(x => x.Id == entity.Id);
        if (stale != null)
        {
            _context.Entry(stale).State = EntityState.Detached;
        }
        // Update attaches the passed instance for saving as modified.
        return Task.FromResult(_entities.Update(entity).Entity);
    }

    public async Task DeleteAsync(long id)
    {
        // Loads the row from the database first; an unknown id is a no-op.
        T entity = await _entities.SingleOrDefaultAsync(x => x.Id == id);
        if (entity != null)
        {
            _entities.Remove(entity);
        }
    }

    public Task DeleteAsync(T entity)
    {
        T stale = _entities.Local.SingleOrDefault(x => x.Id == entity.Id);
        if (stale != null)
        {
            _context.Entry(stale).State = EntityState.Detached;
        }
        // Marking the entity Deleted attaches it if it was untracked; the row is removed on the
        // next save.
        _context.Entry(entity).State = EntityState.Deleted;
        return Task.CompletedTask;
    }

    public Task DeleteRangeAsync(IList<T> entities)
    {
        foreach (T entity in entities)
        {
            T stale = _entities.Local.SingleOrDefault(x => x.Id == entity.Id);
            if (stale != null)
            {
                _context.Entry(stale).State = EntityState.Detached;
            }
            _context.Entry(entity).State = EntityState.Deleted;
        }

        _entities.RemoveRange(entities);

        return Task.CompletedTask;
    }

    public Task SaveChangesAsync()
    {
        return _context.SaveChangesAsync();
    }

    /// <summary>
    /// Chains one Include per expression. For example, two expressions give
    /// _entities.Include(a).Include(b), and none gives the set unchanged.
    /// </summary>
    private IQueryable<T> WithIncludes(params Expression<Func<T, object>>[] includes)
    {
        var query = (IQueryable<T>)_entities;
        return includes.Aggregate(query, (current, include) => current.Include(include));
    }
}
