using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Minotor.Boundary.Data.Models;
using Minotor.Boundary.Domain;
using Microsoft.EntityFrameworkCore;

namespace Minotor.Boundary.Data.Repositories;

public class UserRepository : EntityRepository<UserOrGroupRecord>, IUserRepository
{
    private readonly PssDbContext _context;

    public UserRepository(PssDbContext context) : base(context, context.UsersOrGroups)
    {
        _context = context;
    }

    /// <summary>
    /// The principal itself and the users linked to it through pss_user_principals, keeping those
    /// with a role that holds the permission; officer preferences are loaded with them.
    /// </summary>
    public async Task<IEnumerable<UserOrGroupRecord>> GetByPrincipalAndPermissionAsync(Guid principalUuid, Permission permission)
    {
        return await _context.UsersOrGroups
            .Include(x => x.OfficerPreferences)
            .Where(x => x.Uuid == principalUuid || x.Users.Any(y => y.Principal.Uuid == principalUuid))
            .Where(x => x.Roles.Any(y => y.Role.Permissions.Any(z => z.Permission == permission)))
            .OrderBy(x => x.Id)
            .ToListAsync();
    }
}
