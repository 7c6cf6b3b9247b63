/*
 * User and group records, plus a query by a principal's Guid and a single permission.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain;

namespace Minotor.Boundary.Data.Repositories;

public interface IUserRepository : IEntityRepository<UserOrGroupRecord>
{
    Task<IEnumerable<UserOrGroupRecord>> GetByPrincipalAndPermissionAsync(Guid principalUuid, Permission permission);
}
