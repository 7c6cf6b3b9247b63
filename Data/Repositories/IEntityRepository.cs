/*
 * Generic async repository contract for any RecordBase type, covering creation, existence checks,
 * queries, update and deletion by id or by entity. Lookups by id or predicate name the related
 * data to load, either as a list of property expressions or as one Include/ThenInclude chain
 * function; the chain form allows nested paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Microsoft.EntityFrameworkCore.Query;

namespace Minotor.Boundary.Data.Repositories;

public interface IEntityRepository<T> where T : RecordBase
{
    Task<T> CreateAsync(T entity);

    Task CreateAsync(IEnumerable<T> entities);

    Task<bool> ExistsAsync(Expression<Func<T, bool>> predicate);

    Task<IEnumerable<T>> GetAsync(Expression<Func<T, bool>> predicate = null);

    Task<T> GetAsync(long id, params Expression<Func<T, object>>[] includes);

    Task<T> GetAsync(long id, Func<IQueryable<T>, IIncludableQueryable<T, object>> configureIncludes);

    Task<T> FindAsync(Expression<Func<T, bool>> predicate, params Expression<Func<T, object>>[] includes);

    Task<T> FindAsync(Expression<Func<T, bool>> predicate, Func<IQueryable<T>, IIncludableQueryable<T, object>> configureIncludes);

    Task<T> UpdateAsync(T entity);

    Task DeleteAsync(long id);

    Task DeleteAsync(T entity);

    Task DeleteRangeAsync(IList<T> entities);

    Task SaveChangesAsync();
}
